/*
 * Backs the assistance options popup, whose public methods are actions the view can invoke: start
 * an assistance executable stored under the application directory, open a PDF help manual for the
 * current language, or open a support request page in the browser. OpenManuals closes the popup
 * first and falls back to the English manual. CreateTicket runs off the UI thread and sets
 * IsLoading around the work so the view can show progress.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.ViewModels.Assistance
{
    public class AssistanceChooseOptionViewModel : DesertViewModel
    {
        private bool _isLoading;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                ChangeProperty(ref _isLoading, value);
            }
        }

        /// <summary>
        /// Each read builds a new command, and closing goes through the shared popup utility rather
        /// than this view model.
        /// </summary>
        public SimpleCommand CloseCommand => new SimpleCommand(() => PopupUtility.ClosePopup());

        public void OpenTeamViewer()
        {
            // The path is resolved against the application's base directory, not the process's
            // current working directory.
            string teamViewerPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ValneviaUtilities.ValneviaFilePaths.ValneviaSpiroAssistanceRelativePath);
            try
            {
                Process.Start(teamViewerPath, string.Empty);
            }
            catch
            {
                // Any exception from starting the process, such as a missing file, is turned into
                // an error message instead of propagating.
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources3.ImpossibleToStartValneviaAssistance, null);
            }
        }
        public void OpenManuals()
        {
            PopupUtility.ClosePopup();

            // The three-letter ISO name selects the file. For example, a French culture gives
            // "fra" and so "VALNEVIA Help-fra.pdf"; if that file is absent, the English manual is
            // used.
            var currentLanguage = CultureConfiguration.CurrentChosenLanguage.ThreeLetterISOLanguageName;
            var specificLanguageManual = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VALNEVIA Help-" + currentLanguage + ".pdf");

            if (!File.Exists(specificLanguageManual))
            {
                specificLanguageManual = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VALNEVIA Help-ENG.pdf");
            }

            OpenManual(specificLanguageManual);
        }

        public async Task CreateTicket()
        {
            IsLoading = true;

            // The checks and the browser launch run on a thread-pool thread, and IsLoading is
            // cleared after the await once any branch has returned.
            await Task.Run(async () =>
            {
                if (VersionUtility.IsOfflineVersion())
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.CannotCreateMyVALNEVIATicketWhenOffline, null);

                    return;
                }

                if (!await DrataRaWebApiService.Instance.GetHealthCheckAsync())
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.ConnectivityUnavailable, null);
                    IsLoading = false;
                    return;
                }

                // A non-empty one-time URL from the service is opened. A null result or an empty
                // URL falls through to the fixed default address below.
                var temporaryAccessUrl = await DrataRaWebApiService.Instance.GetOneTimeTokenToOpenMyVALNEVIA(Enums.OneTimeTokenType.OpenMyVALNEVIA);  // For ticket creation
                if (temporaryAccessUrl != null && string.IsNullOrEmpty(temporaryAccessUrl.Url) == false)
                {
                    // UseShellExecute lets the shell open the URL in the default browser instead
                    // of treating it as an executable to run.
                    var openLocation = new ProcessStartInfo()
                    {
                        FileName = temporaryAccessUrl.Url,
                        UseShellExecute = true
                    };

                    Process.Start(openLocation);
                    return;
                }

                var createTicketLocation = new ProcessStartInfo()  // Default in case of missing access token
                {
                    FileName = "https://helpdesk.example/assistance/request",
                    UseShellExecute = true
                };

                Process.Start(createTicketLocation);
            });

            IsLoading = false;
        }

        private static void OpenManual(string filename)
        {
            if (File.Exists(filename))
            {
                // The path is quoted so that a base directory with spaces stays a single argument
                // to explorer, which opens the file in its associated viewer.
                Process MANUAL = new Process();
                MANUAL.StartInfo.FileName = "explorer";
                MANUAL.StartInfo.Arguments = "\"" + filename + "\"";
                MANUAL.Start();
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.HelpFileNotFound, null);
            }
        }
    }
}
