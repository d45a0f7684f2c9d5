/*
 * Opens a URL with the system's default handler, first by calling Process.Start directly and then
 * through cmd's start command. If both fail, it shows a message containing the URL and returns
 * false.
 */
using System;
using System.Diagnostics;
using DrataRa.Properties;
using DrataRa.Views;

namespace DrataRa.Helpers.Utilities
{
    internal static class BrowseUrlUtility
    {
        internal static bool OpenUrlWithExternalBrowser(string urlString, string onFailureStringToFormat = default)
        {
            var url = Uri.EscapeUriString(urlString);

            try
            {
                Process.Start(url);
            }
            catch
            {
                /*
                 * See:
                 * https://stackoverflow.com/questions/19352597/process-start-doesnt-work-for-mailto-in-context-of-ampersands
                 * https://stackoverflow.com/questions/49389038/uri-escapeuristring-in-net-framework-4-6-1
                 */
                url = url.Replace("&", "^&");

                try
                {
                    // The ampersands were escaped with ^ just above so that cmd does not read them
                    // as command separators.
                    Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                }
                catch
                {
                    // A {0} in the format string receives the original, unescaped URL; without a
                    // custom format, the ExternalBrowserLink resource is used.
                    var message = string.Format(onFailureStringToFormat ?? AppResources.ExternalBrowserLink, urlString);
                    ValneviaMessageBox.Instance.ShowInfoMessage(message);
                    return false;
                }
            }

            return true;
        }
    }
}
