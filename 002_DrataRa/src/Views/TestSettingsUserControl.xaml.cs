/*
 * Settings view that binds a new TestSettingsViewModel and sends FocusIn with false whenever the
 * control raises Loaded.
 */
using System.Windows;

using DrataRa.Enums;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for TestSettingsUserControl.xaml.
/// </summary>
public partial class TestSettingsUserControl : DesertUserControl
{
    #region Constructors
    public TestSettingsUserControl()
    {
        InitializeComponent();
        DataContext = new ViewModels.Settings.Content.TestSettingsViewModel();
        // Loaded can fire again after the control is re-attached, which repeats the notification.
        Loaded += ( sender, e ) =>
        {
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged( DesertEvent.FocusIn, false );
        };
    }
    #endregion
}
