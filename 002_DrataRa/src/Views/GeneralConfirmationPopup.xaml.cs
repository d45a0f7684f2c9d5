/*
 * Yes/no confirmation popup that binds to itself. It shows the given question once loaded. Confirm
 * raises the given application event with its parameter through the notification center and then
 * closes the popup; Cancel only closes it.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.Services;
using DrataRa.ViewModels;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for GeneralConfirmationPopup.xaml
/// </summary>
public partial class GeneralConfirmationPopup : DesertUserControl
{
    public bool IsConfirmEnabled { get; } = true;

    private readonly DesertEvent _eventToNotify;
    private readonly object? _eventParameter;

    public GeneralConfirmationPopup(string questionToAsk, DesertEvent eventToNotify, object? parameter = null)
    {
        InitializeComponent();

        // The XAML binds directly to this control's commands and IsConfirmEnabled, with no
        // separate view model.
        DataContext = this;

        _eventToNotify = eventToNotify;
        _eventParameter = parameter;

        // The question text is assigned on Loaded rather than straight after InitializeComponent.
        Loaded += (_, _) => { questionField.Text = questionToAsk; };
    }

    /// <summary>
    /// Each read of the property returns a new command wrapping Confirm.
    /// </summary>
    public SimpleCommand ConfirmCommand => new(Confirm);

    public SimpleCommand CancelCommand => new(Cancel);

    private void Confirm()
    {
        // The event is raised before the popup closes, so listeners run while the popup is still
        // open.
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(_eventToNotify, _eventParameter);
        ClosePopup();
    }

    private void Cancel()
    {
        ClosePopup();
    }

    private static void ClosePopup()
    {
        PopupUtility.ClosePopup(false);
    }
}
