/*
 * Responds to clicks on three selectors for pre, post and challenge modes, ignoring a click on the
 * one already selected. Pre raises its event directly, while post and challenge open a
 * confirmation popup built with their matching event and a true flag.
 */
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.Views
{
    public partial class PrePostButtons : DesertUserControl
    {
        public PrePostButtons()
        {
            InitializeComponent();
        }

        private void PostBdHandler(object sender, MouseButtonEventArgs e)
        {
            if (postSelector.IsSelected) return;
            PopupUtility.ShowNewPopup(new GeneralConfirmationPopup(Properties.AppResources.PostBdSelectionConfirm, DesertEvent.SET_POST_BD, true), PopupType.GENERAL_CONFIRMATION_POPUP);
        }

        private void PreHandler(object sender, MouseButtonEventArgs e)
        {
            if (preSelector.IsSelected) return;
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SET_PRE_BD, true);
        }

        private void ChallengeHandler(object sender, MouseButtonEventArgs e)
        {
            if (broncoChallSelector.IsSelected) return;
            // Outside the platinum version only the purchase prompt appears, so no challenge
            // confirmation popup is opened.
            if (!VersionUtility.IsPlatinumVersion) 
            {
                AdvertisementService.ShowPopupToBuyPlatinum();
            
            }
            else
                PopupUtility.ShowNewPopup(new GeneralConfirmationPopup(Properties.AppResources4.BroncoChallSelectionConfirm, DesertEvent.SET_BRONCO_CHALLENGE, true), PopupType.GENERAL_CONFIRMATION_POPUP);
        }
    }
}
