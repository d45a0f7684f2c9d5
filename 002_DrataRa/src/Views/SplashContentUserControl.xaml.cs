/*
 * Splash screen content that shows a custom PNG from the app data "Images" folder when that file
 * exists. Otherwise it keeps the default logo from the XAML and makes it larger.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ValneviaUtilities;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SplashContentUserControl.xaml
    /// </summary>
    public partial class SplashContentUserControl : Border
    {
        public SplashContentUserControl()
        {
            InitializeComponent();

            var customSplashPath = Path.Combine(ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x, "Images", "splashscreen.png");

            //Change image based on released customization
            if (File.Exists(customSplashPath))
            {
                LogoImage.Source = new BitmapImage(new Uri(customSplashPath, UriKind.Absolute));
            }
            else
            {
                IncrementLogoSize();
            }
        }

        public void IncrementLogoSize()
        {
            // This sets a fixed height of 60 rather than adding to the current height, so repeated
            // calls have no further effect.
            LogoImage.Height = 60;
        }
    }
}
