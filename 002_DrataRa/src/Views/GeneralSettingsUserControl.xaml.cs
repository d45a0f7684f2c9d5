/*
 * Hosts the general settings panel with a fresh GeneralSettingsViewModel, built at construction
 * and again on every RefreshView event, so edits held by the old model are not carried over. Each
 * time the control loads, it publishes RevertButtonsChanges with false.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.ViewModels.Settings.Content;

namespace DrataRa.Views;

public partial class GeneralSettingsUserControl : DesertUserControl
{
    /// <summary>
    /// RefreshView, passed to the base constructor, is the event that OnEventChanged below reacts
    /// to.
    /// </summary>
    public GeneralSettingsUserControl() : base(DesertEvent.RefreshView)
    {
        InitializeComponent();

        DataContext = new GeneralSettingsViewModel();
        Loaded += (_, _) => AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RevertButtonsChanges, false);
    }

    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);

        // Replacing the whole DataContext rebinds every control to newly loaded values.
        if (appEvent is DesertEvent.RefreshView)
            DataContext = new GeneralSettingsViewModel();            
    }
}
