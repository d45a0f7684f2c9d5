/*
 * Displays the state of one Second Opinion request in a pop-up. Initialize stores the request and
 * immediately turns its status into three display texts: a heading, a badge and an info line. The
 * opinion text and its availability flag are computed directly from the stored request on every
 * read, so they read as empty and false until Initialize runs.
 */
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using DrataRa.Services;


namespace DrataRa.ViewModels
{
    public class SecondOpinionPopupViewModel : DesertViewModel
    {
        private SecondOpinion SecondOpinion;
        /// <summary>
        /// Must receive a non-null request, since SOSetPopupText reads its Status straight away.
        /// </summary>
        public void Initialize(SecondOpinion secondOpinion)
        {
            SecondOpinion = secondOpinion;
            SOSetPopupText();
        }
        private string _soStatus = string.Empty;
        public string SoStatus
        {
            get => _soStatus;
            set
            {
                ChangeProperty(ref _soStatus, value, nameof(SoStatus));
            }
        }
        private string _soStatusBadge = string.Empty;
        public string SoStatusBadge
        {
            get => _soStatusBadge;
            set
            {
                ChangeProperty(ref _soStatusBadge, value, nameof(SoStatusBadge));
            }
        }
        private string _soStatusInfo = string.Empty;

        public string SoStatusInfo
        {
            get => _soStatusInfo;
            set
            {
                ChangeProperty(ref _soStatusInfo, value, nameof(SoStatusInfo));
            }
        }
        /// <summary>
        /// True only when the request exists and has non-empty opinion text.
        /// </summary>
        public bool IsSecondOpinionAvailable
        {
            get => !string.IsNullOrEmpty(SecondOpinion?.SecondOpinionText);
        }

        public string SecondOpinionText
        {
            get => SecondOpinion?.SecondOpinionText ?? "";
        }

        public SimpleCommand CloseCommand => new(() =>
        {
            PopupUtility.ClosePopup();
        });

        private void SOSetPopupText()
        {
            // Pending and Listed share the "sent" texts. Refused and Canceled reuse the "received"
            // heading with the canceled badge and an empty info line. An unrecognised status sets
            // error texts but leaves SoStatusInfo at its previous value, which is empty on first
            // use.
            switch (SecondOpinion.Status)
            {
                case SecondOpinionRequestStatus.Pending:
                case SecondOpinionRequestStatus.Listed:
                    SoStatus = DrataRa.Properties.AppResources3.SOSentRequest;
                    SoStatusBadge = DrataRa.Properties.AppResources3.SOPendingBadge;
                    SoStatusInfo = DrataRa.Properties.AppResources3.SOSentMessage;
                    break;
                case SecondOpinionRequestStatus.Assigned:
                    SoStatus = DrataRa.Properties.AppResources3.SORequestReceived;
                    SoStatusBadge = DrataRa.Properties.AppResources3.SOReceivedBadge;
                    SoStatusInfo = DrataRa.Properties.AppResources3.SORequestReceivedInfo;
                    break;
                case SecondOpinionRequestStatus.Treated:
                    SoStatus = DrataRa.Properties.AppResources3.SORequestCompleted;
                    SoStatusBadge = DrataRa.Properties.AppResources3.SOCompletedBadge;
                    SoStatusInfo = DrataRa.Properties.AppResources3.SoRequestCompletedInfo;
                    break;
                case SecondOpinionRequestStatus.Refused:
                case SecondOpinionRequestStatus.Canceled:
                    SoStatus = DrataRa.Properties.AppResources3.SORequestReceived;
                    SoStatusBadge = DrataRa.Properties.AppResources3.SOCanceledBadge;
                    SoStatusInfo = "";
                    break;
                default:
                    SoStatus = DrataRa.Properties.AppResources.WebApiGenericError;
                    SoStatusBadge = DrataRa.Properties.AppResources3.UnknownError;
                    break;


            }

        }
    }
}
