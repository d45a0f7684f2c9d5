// Base of the pop-up menus laid over the main window (ValneviaMainContextMenu): hidden until ShowMenu, hidden again by CloseMenu.
using System.Windows;

namespace DrataRa.Views;

public class BaseContextMenu : DesertUserControl
{
    public BaseContextMenu()
    {
        Visibility = Visibility.Collapsed;
    }

    public bool IsShown => Visibility == Visibility.Visible;

    public void ShowMenu() => Visibility = Visibility.Visible;

    public void CloseMenu() => Visibility = Visibility.Collapsed;
}
