/*
 * Opens the privacy policy document with the default handler, falls back to cmd start when the
 * direct Process.Start fails, and shows a message box when both fail.
 */
using System;

namespace DrataRa.Services.UserAgreements
{
    internal static class PrivacyPolicyUtility
    {
        internal static void OpenPrivacyPolicy()
        {
            string url = Uri.EscapeUriString("https://docs.example/PrivacyPolicy_EN.pdf");

            try
            {
                System.Diagnostics.Process.Start(url);
            }
            catch
            {
                // The caret escapes & for cmd, which would otherwise split the command there.
                url = url.Replace("&", "^&");

                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                }
                catch
                {
                    System.Windows.MessageBox.Show("ERROR Opening Browser", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
        }
    }
}
