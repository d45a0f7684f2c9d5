/*
 * Drives the Second Opinion information pop-up. It shows whether the feature is available and
 * offers commands to open the web app or the information page. Availability is decided once in the
 * constructor from the global licence status, and IsLoading starts true.
 */
using System.Net.Http;
using DrataRa.Services;
using DrataRa.Services.SecondOpinion;
using GlobalVariables = DrataRa.Helper.GlobalVariables;


namespace DrataRa.ViewModels
{
    public class SecondOpinionInfoViewModel : DesertViewModel
    {
        private readonly ISecondOpinionService _secondOpinionService;
        public SecondOpinionInfoViewModel(ISecondOpinionService secondOpinionService)
        {
            _secondOpinionService = secondOpinionService;
            // Only the OK licence response makes the feature available. Any other response leaves
            // IsAvailable false, and the status is not read again after construction.
            if (GlobalVariables.SecondOpinionVariables.SoAvailable == DrataRa.Services.Activation.AvailableLicensesResponse.OK)
            {
                IsAvailable = true;
            }
        }
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                ChangeProperty(ref _isLoading, value, nameof(IsLoading));
            }
        }
        private bool _isLoading = true;
        public bool IsAvailable
        { 
            get
            {
                return _isAvailable;
            }
            set
            {
                ChangeProperty(ref _isAvailable, value, nameof(IsAvailable));
            }
        }
        private bool _isAvailable = false;
        public static SimpleCommand CloseCommand => new(() =>
        {
            PopupUtility.ClosePopup();
        });
         
        /// <summary>
        /// Opens the Second Opinion web application.
        /// </summary>
        public SimpleCommand RedirectToWebPageCommand => new(() =>
        {
            _secondOpinionService.RedirectToSecondOpinionWebApp();
        });

        /// <summary>
        /// Opens the Second Opinion information page, not the web app.
        /// </summary>
        public SimpleCommand RedirectToMyValnevia => new(() =>
        {   
            _secondOpinionService.RedirectToSecondOpinionInfo();
        });
    }
}
