/*
 * WPF control code-behind that raises OnResetSearching whenever its preview mouse-down handler
 * fires.
 */
using System;
using System.Windows.Input;

namespace DrataRa.Views;

public partial class NoMatchSettingsUserControl
{
    public NoMatchSettingsUserControl()
    {
        InitializeComponent();
    }

    public event Action? OnResetSearching;

    private void Run_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // With no subscribers attached, nothing happens.
        OnResetSearching?.Invoke();
    }
}
