/*
 * Builds a password-recovery web address from the stored activation program id and the current
 * chosen language. It opens that address in the external browser and then invokes the close
 * callback.
 */
using SyviVia.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Helpers.Utilities;

namespace DrataRa.ViewModels.Login;

internal class LoginForgottenViewModel : DesertViewModel
{
    private string programId = string.Empty;

    public LoginForgottenViewModel()
    {
    }

    public Action OnClose { get; internal set; } = null!;

    public string ProgramId
    {
        get
        {
            // The setting is read only while the cached field is null or empty, so an empty stored
            // value is looked up again on every get.
            if (string.IsNullOrEmpty(programId))
            {
                programId = SettingService.GetString(SettingKey.Program_Id_For_Activation);
            }
            return programId;
        }
    }

    /// <summary>
    /// Reset a user password
    /// </summary>
    public SimpleCommand ResetPasswordCommand => new(ResetPassword);


    private void ResetPassword()
    {
        // Reads the setting directly rather than through ProgramId, so the cached field plays no
        // part here.
        var programId = SettingService.GetString(SettingKey.Program_Id_For_Activation);
        var culture = CultureConfiguration.CurrentChosenLanguage;
        var url = $"https://portal.example/getpassword/{programId}?Lang={culture.ToString()}";
        BrowseUrlUtility.OpenUrlWithExternalBrowser(url);
        OnClose?.Invoke();
    }
}
