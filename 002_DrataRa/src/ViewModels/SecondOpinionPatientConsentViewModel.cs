/*
 * Handles the patient-consent pop-up that sends a session for a Second Opinion. Initialize
 * supplies the session, and the checkbox command flips IsSelected. SendSecondOpinionRequest calls
 * the service, stores the returned connection status in the shared global variables, and branches
 * on it. A connection failure shows a warning and keeps the pop-up open. A reply that is
 * successful and parseable is saved locally as a SecondOpinion, announced through an application
 * event and reported as success. Every other reply is reported as failure. Closing, success and
 * failure all close the pop-up and dispose the unit of work, which the view model owns from then
 * on.
 */
using BradeRio;
using SyviVia.AdditionalModels;
using System;
using System.Threading.Tasks;
using SyviVia.Enums;
using DrataRa.Enums;
using DrataRa.Interfaces.Services;
using DrataRa.Interfaces.Views;
using DrataRa.Services;
using DrataRa.Services.SecondOpinion;
using GlobalVariables = DrataRa.Helper.GlobalVariables;

namespace DrataRa.ViewModels
{
    public class SecondOpinionPatientConsentViewModel : DesertViewModel
    {
        private readonly IOutcomeService _outcomeService;
        private readonly IValneviaMessageBox _valneviaMessageBox;
        private readonly ISecondOpinionUnitOfWork _secondOpinionUnitOfWork;
        private readonly ISecondOpinionService _secondOpinionService;

        public SecondOpinionPatientConsentViewModel(IOutcomeService outcomeService, 
                                                    IValneviaMessageBox valneviaMessageBox,
                                                    ISecondOpinionUnitOfWork secondOpinionUnitOfWork,
                                                    ISecondOpinionService secondOpinionService)
        {
            _outcomeService = outcomeService;
            _valneviaMessageBox = valneviaMessageBox;
            _secondOpinionUnitOfWork = secondOpinionUnitOfWork;
            _secondOpinionService = secondOpinionService;
        }
        /// <summary>
        /// Must be called before the send command, because the request uses _model.Id.
        /// </summary>
        public void Initialize(SessionSpiro session)
        {
            _model = session;
        }
        private SessionSpiro _model;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                ChangeProperty(ref _isSelected, value, nameof(IsSelected));
            }
        }
        private bool _isSelected = false;

        public bool SendingSecondOpinion
        {
            get
            {
                return _sendingSecondOpinion;
            }
            set
            {
                ChangeProperty(ref _sendingSecondOpinion, value, nameof(SendingSecondOpinion));
            }
        }
        private bool _sendingSecondOpinion = false;

        /// <summary>
        /// Disposes the unit of work as well as closing the pop-up. This view model must not save
        /// through it afterwards.
        /// </summary>
        public SimpleCommand CloseCommand => new(() =>
        {
            PopupUtility.ClosePopup();
            _secondOpinionUnitOfWork.Dispose();
        });
        public SimpleCommand CheckboxControl => new(() =>
        {
            IsSelected = !IsSelected;
        });

        public SimpleCommand SendSecondOpinion => new(SendSecondOpinionRequest);
        private async Task SendSecondOpinionRequest()
        {
            SendingSecondOpinion = true;
            // The service returns both the request result and the connection status. Later code
            // reads the status from the global, so other parts of the application see it too.
            var response = await _secondOpinionService.SendSessionById(_model.Id);
            SecondOpinionSendSessionResponse result = response.secondOpinionRequest;
            GlobalVariables.SecondOpinionVariables.SoConnectionStatus = response.secondOpinionConnection;
            // On a connection problem, three statuses get a specific warning, and any other non-OK
            // status shows none. In every case the busy flag is cleared and the method returns.
            // The pop-up stays open and the unit of work is not disposed, so the user can send
            // again.
            if (GlobalVariables.SecondOpinionVariables.SoConnectionStatus != SecondOpinionConnectionStatus.ConnectionOK)
            {
                switch (GlobalVariables.SecondOpinionVariables.SoConnectionStatus)
                {
                    case SecondOpinionConnectionStatus.InternalAPIError:
                        _valneviaMessageBox.ShowWarningMessage(DrataRa.Properties.AppResources3.InternalApiError);
                        break;
                    case SecondOpinionConnectionStatus.CommunicationAPIError:
                        _valneviaMessageBox.ShowWarningMessage(DrataRa.Properties.AppResources3.ComunicationError);
                        break;
                    case SecondOpinionConnectionStatus.NoInternetConnection:
                        _valneviaMessageBox.ShowWarningMessage(DrataRa.Properties.AppResources3.NoInternetConnection);
                        break;
                }
                SendingSecondOpinion = false;
                return;
            }
            // Success needs Status equal to "success", ignoring case, and a Pd_id that parses as
            // an int. For example, "SUCCESS" with "42" stores SecondOpinion(session id, 42), while
            // "success" with "" falls to the failure branch.
            if (result.Status.Equals("success", StringComparison.InvariantCultureIgnoreCase) &&
                    int.TryParse(result.Pd_id, out int pdID))
            {
                SecondOpinion secondOpinion = new(_model.Id, pdID);
                // Awaited before ManageOutcome, because ManageOutcome disposes the unit of work
                // that performs the save.
                await _secondOpinionUnitOfWork.SaveSecondOpinion(secondOpinion);
                ManageOutcome(DrataRa.Properties.AppResources3.SORequestSuccess, OutcomeType.SUCCESS);
                // Publishes the session id so listeners can react to this session having been
                // sent.
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SecondOpinionSent, _model.Id);
            }
            else
            {
                ManageOutcome(DrataRa.Properties.AppResources3.SORequestFailed, OutcomeType.FAILURE);
                return;
            }
        }

        /// <summary>
        /// Closes the pop-up, disposes the unit of work, then shows the outcome message under the
        /// Second Opinion request title.
        /// </summary>
        private void ManageOutcome(string message, OutcomeType outcomeType)
        {
            PopupUtility.ClosePopup();
            _secondOpinionUnitOfWork.Dispose();
            _outcomeService.Show(Properties.AppResources3.SORequest, message, outcomeType);
        }
    }
}
