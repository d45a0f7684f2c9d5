/*
 * Holds a new password, which raises change notifications through ChangeProperty, and a settable
 * hint.
 */
namespace DrataRa.ViewModels;

internal class LoginNewPasswordViewModel : DesertViewModel
{
    public string Password
    {
        get => password;
        set => this.ChangeProperty(ref password, value);
    }

    private string password = string.Empty;

    public string PasswordHint { get; set; } = string.Empty;
}
