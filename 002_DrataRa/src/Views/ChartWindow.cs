/*
 * Window that closes itself once ApplicationNotificationCenter reports that the application is
 * closing. It registers with true on Loaded and false on Closing. The user can drag it by holding
 * the left mouse button.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ValneviaUtilities;

namespace DrataRa.Views;

public partial class ChartWindow
{
    public ChartWindow()
    {
        InitializeComponent();
        Loaded += (a, b) => ApplicationNotificationCenter.SubscribeOnApplicationClosing(OnApplicationClosing, true);
        Closing += (a, b) => ApplicationNotificationCenter.SubscribeOnApplicationClosing(OnApplicationClosing, false);
    }

    private void OnApplicationClosing(object sender, EventArgs e)
    {
        Close();
    }

    private void ChartWindowMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // WPF's DragMove only works while the left button is down, which matches the mouse event
        // this handler serves.
        DragMove();
    }
}
