/*
 * Fills an about panel with the product version and the activation program id when it is built.
 * Clicked hyperlinks open in the external browser, and the close button closes the popup. Clicking
 * the program id copies it to the clipboard and shows a confirmation message.
 */
using System.Windows.Navigation;
using DrataRa.Helpers.Utilities;
using DrataRa.Services;
using System.Windows.Controls;
using System.Windows.Input;
using SyviVia.Enums;
using DrataRa.Helpers.Services;
using System.Windows.Forms;
using DrataRa.Properties;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para AboutUserControl.xaml
    /// </summary>
    public partial class AboutUserControl : DesertUserControl
    {
        public AboutUserControl()
        {
            InitializeComponent();

            // With itself as data context, the XAML bindings resolve against this control's own
            // members.
            this.DataContext = this;

            TxtVersionComplete.Text = VersionUtility.ProductVersionComplete(true, true);
            TxtProgramId.Text = SettingService.GetString(SettingKey.Program_Id_For_Activation, false);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            BrowseUrlUtility.OpenUrlWithExternalBrowser(e.Uri.AbsoluteUri, null);
        }

        private void closeButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            PopupUtility.ClosePopup(false);
        }

        private void TxtProgramId_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clipboard resolves to the Windows Forms class, because System.Windows.Forms is
            // imported here and System.Windows is not.
            Clipboard.SetText(TxtProgramId.Text);
            DrataRaDependencyInjector.Instance.Resolve<Interfaces.Views.IValneviaMessageBox>().ShowInfoMessage(AppResources4.ProgramIdCopiedInClipboard);
        }
    }
}
