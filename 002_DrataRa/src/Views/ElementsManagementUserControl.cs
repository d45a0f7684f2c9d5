/*
 * User control that registers for ESCAPE_KEY_PRESSED through its base constructor. While it is
 * visible, Escape runs the CancelCommand of its DataContext when that is a GenericListViewModel or
 * a GroupManagementPopupViewModel. It clears the search text whenever its visibility changes and
 * selects and focuses the confirmation text box when that box's visibility changes. Hyperlinks
 * open in the external browser.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using DrataRa.Enums;
using DrataRa.Helpers.Utilities;
using DrataRa.ViewModels;

namespace DrataRa.Views;

public partial class ElementsManagementUserControl
{
    public ElementsManagementUserControl() : base(DesertEvent.ESCAPE_KEY_PRESSED)
    {
        InitializeComponent();

        // Fires on both hide and show, so the search field is always empty when the control
        // reappears.
        IsVisibleChanged += (a, b) => SearchButton.PlacehoderTextBox.Text = string.Empty;
        txtCrationConfirmation.txtTextBox.IsVisibleChanged += (a, b) => { txtCrationConfirmation.txtTextBox.SelectAll(); txtCrationConfirmation.txtTextBox.Focus(); };
    }

    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);
        switch (appEvent)
        {
            default:
                break;
            case DesertEvent.ESCAPE_KEY_PRESSED:
                // The parameter is cast straight to KeyEventArgs, so this event must carry one.
                OnKeyPressed(null, (KeyEventArgs)parameter);
                break;
        }
    }

    private void OnKeyPressed(object sender, KeyEventArgs e)
    {
        // Other hidden instances may also receive the event and must not cancel anything.
        if (!IsVisible)
        {
            return;
        }
        if (e.Key == Key.Escape)
        {
            object viewModel = DataContext;
            switch (viewModel)
            {
                case GenericListViewModel viewModel1:
                    viewModel1.CancelCommand.Execute(null);
                    break;
                case GroupManagementPopupViewModel viewModel1:
                    viewModel1.CancelCommand.Execute(null);
                    return;
            }
        }
    }

    private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        BrowseUrlUtility.OpenUrlWithExternalBrowser(e.Uri.AbsoluteUri);
    }
}
