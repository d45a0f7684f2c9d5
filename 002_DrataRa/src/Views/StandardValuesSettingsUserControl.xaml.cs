/*
 * Settings view that binds a new StandardValuesSettingsViewModel and sends the FocusIn event with
 * false from its constructor.
 */
using System.Windows.Controls;

using DrataRa.Enums;
using DrataRa.ViewModels.Settings.Content;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for StandardValuesSettingsUserControl.xaml
/// </summary>
public partial class StandardValuesSettingsUserControl : DesertUserControl
{
    #region Constructors
    public StandardValuesSettingsUserControl()
    {
        InitializeComponent();
        DataContext = new StandardValuesSettingsViewModel();
        // This is sent during construction, before the control is loaded, unlike the sibling views
        // that send it from Loaded.
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged( DesertEvent.FocusIn, false );
    }
    #endregion
}
