/*
 * Shows a pop-up telling the user when the Second Opinion subscription expires. From there the
 * user can close it or open the related information page through the injected service. The expiry
 * date is read from the shared global variables when the view model is created.
 */
using System;
using DrataRa.Services;
using DrataRa.Services.SecondOpinion;
using GlobalVariables = DrataRa.Helper.GlobalVariables;


namespace DrataRa.ViewModels
{
    public class SecondOpinionExpiringViewModel : DesertViewModel
    {
        public string ExpiringText { get; set; }
        /// <summary>
        /// The field initializer runs before the constructor body, so this captures the global date
        /// as it is at construction time.
        /// </summary>
        private readonly DateTime? _expiringDate = GlobalVariables.SecondOpinionVariables.SoExpiringDate;
        private readonly ISecondOpinionService _secondOpinionService;
        public SecondOpinionExpiringViewModel(ISecondOpinionService secondOpinionService)
        {
            _secondOpinionService = secondOpinionService;
            // Requires SoExpiringDate to have a value, since .Value throws
            // InvalidOperationException on null. Only the date part is kept, formatted with
            // DateOnly.ToString.
            var date = DateOnly.FromDateTime(_expiringDate!.Value);
            ExpiringText = string.Format(DrataRa.Properties.AppResources3.SOExpiringDateMessage, date.ToString());
        }

        public static SimpleCommand CloseCommand => new(() =>
        {
            PopupUtility.ClosePopup();
        });

        public SimpleCommand RedirectToWebPageCommand => new(() =>
        {
            _secondOpinionService.RedirectToSecondOpinionInfo();
        });
    }
}
