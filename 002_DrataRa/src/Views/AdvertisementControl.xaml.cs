/*
 * Shows an advertisement window whose view model is built either with defaults or from a user
 * type, a number of seconds and a path or HTML. Closing is refused until the view model allows it.
 * The button that closes the window records whether the caller should go on to show the platinum
 * window.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.ViewModels.Advertisement;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para AdvertisementControl.xaml
    /// </summary>
    public partial class AdvertisementControl : Window
    {
        AdvertisementViewModel model;
        /// <summary>
        /// The caller reads this after the window closes; it stays false unless the subscribe
        /// button was the last one clicked.
        /// </summary>
        private bool _wantsToShowPlatinumWindow;
        public bool WantsToShowPlatinumWindow => _wantsToShowPlatinumWindow;

        public AdvertisementControl()
        {
            InitializeComponent();
            this.model = new AdvertisementViewModel();
            this.DataContext = this.model;
        }

        public AdvertisementControl(AdvertisementUserType advertisementUserType, int seconds = -1, string pathOrHtml = null, bool isFile = true)
        {
            InitializeComponent();
            this.model = new AdvertisementViewModel(advertisementUserType, seconds, pathOrHtml, isFile);
            this.DataContext = this.model;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While closing is refused, the continue and subscribe buttons still set the flag, but
            // the window stays open.
            if (!model.WindowCanBeClosed())
            {
                e.Cancel = true;
            }
        }

        private void BtnContinue_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _wantsToShowPlatinumWindow = false;
            Close();
        }

        private void BtnSubscribeNow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _wantsToShowPlatinumWindow = true;
            Close();
        }

        private void BtnBuyNow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute lets the shell open the address in the default browser; this window
            // stays open.
            Process.Start(new ProcessStartInfo("https://portal.example/Identity/Account/Manage/Cart") { UseShellExecute = true });
        }
    }
}
