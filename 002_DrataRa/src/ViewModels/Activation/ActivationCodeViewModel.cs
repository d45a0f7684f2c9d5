/*
 * Checks a nine-character activation code against this machine's program id. A valid code, with
 * the current time, is written through SettingService. A rejected code sets ActivationError to a
 * localized failure message. The program id is fetched once from ProgramActivationService and
 * cached, and is shared by the key check and the request command. The request command opens the
 * activation site in the external browser, passing the program id and the chosen language in the
 * query string.
 */
using System;
using SyviVia.Enums;
using DrataRa.Helpers;
using DrataRa.Helper;
using DrataRa.Helpers.Services;
using DrataRa.Helpers.Utilities;
using DrataRa.Properties;
using DrataRa.Services.Activation;

namespace DrataRa.ViewModels.Activation
{
    internal class ActivationCodeViewModel : DesertViewModel
    {

        #region Fields

        private string _activationError = string.Empty;
        private int _daysLeft;
        private string _programId = string.Empty;

        #endregion  //Fields

        #region Properties

        public static DateTime RegistrationReferenceDate => GlobalSettingService.Instance.GetDateTimeSetting(SettingKey.App_First_Opening_Date, false);

        public int DaysLeft
        {
            get
            {
                // Zero also means "not computed yet", so once the trial has run out and is clamped
                // to 0 it is worked out again on every read; for example, first opened 10.6 days
                // ago rounds to 11, giving 49, while 75 days ago gives -15, clamped to 0.
                if (_daysLeft == 0)
                {
                    var duration = DateTime.Now - RegistrationReferenceDate;
                    _daysLeft = 60 - (int)Math.Round(duration.TotalDays);
                    _daysLeft = _daysLeft < 0 ? 0 : _daysLeft;
                }

                return _daysLeft;
            }
        }

        public string ActivationError
        {
            get => _activationError;
            set => ChangeProperty(ref _activationError, value);
        }

        public string ProgramId
        {
            get
            {
                if (string.IsNullOrEmpty(_programId))
                {
                    // .Result blocks the caller until the async lookup ends, and an empty Id
                    // leaves the cache empty, so the next read fetches it again.
                    var programID = ProgramActivationService.Instance.GetProgramIdForActivation().Result;
                    _programId = programID.Id;
                }

                return _programId;
            }
        }

        public SimpleCommand RequestCodeCommand => new (this.GoToActivationSite);

        #endregion

        #region Commands methods

        /// <summary>
        /// Handler for the code window's OnCompleteCode event; its return value tells the window
        /// whether the code was accepted.
        /// </summary>
        public bool CheckCode(string code)
        {
            return SoftwareActivationSuccess(code);
        }

        #endregion //Commands methods

        #region Private methods

        private bool SoftwareActivationSuccess(string code)
        {
            var activationSuccess = CheckActivationCode(code);

            if (!activationSuccess)
            {
                ActivationError = AppResources.ActivationFailure;
            }

            return activationSuccess;
        }

        private bool CheckActivationCode(string activationCode)
        {
            // Null, empty or any length other than nine is rejected before the key check runs, and
            // in that case no error text is set here.
            if (string.IsNullOrEmpty(activationCode) || activationCode.Length != 9)
            {
                return false;
            }

            var codeIsValid = ProgramIDutility.CheckKey(this.ProgramId, activationCode);

            if (codeIsValid)
            {
                // Both writes are started without awaiting, so true can be returned before the
                // settings are stored.
                SettingService.UpdateSettingAsync<string>(SettingKey.Activation_Code, true, activationCode);
                SettingService.UpdateSettingAsync<DateTime>(SettingKey.Activation_Date, true, DateTime.Now);
            }

            return codeIsValid;
        }

        private void GoToActivationSite()
        {
            var url = $"https://activation.example/activation/?ProgIDactivation={ProgramId}&Lang={CultureConfiguration.CurrentChosenLanguage}";
            BrowseUrlUtility.OpenUrlWithExternalBrowser(url);
        }
        #endregion //Private methods
    }
}
