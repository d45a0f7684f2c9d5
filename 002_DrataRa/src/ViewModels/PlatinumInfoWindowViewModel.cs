/*
 * Closes the information window, or first closes it together with any open popup and then opens
 * either the platinum purchase popup or the license activation window.
 */
using System.Windows;
using DrataRa.Services;

namespace DrataRa.ViewModels;

public class PlatinumInfoWindowViewModel : DesertViewModel
{
    private Window _window;

    public PlatinumInfoWindowViewModel(Window window)
    {
        _window = window;
    }

    public SimpleCommand CloseCommand => new(() => _window.Close());

    public SimpleCommand GoPlatinumCommand => new(() =>
    {
        CloseWindowAndPopups();
        AdvertisementService.ShowPopupToBuyPlatinum();
    });

    public SimpleCommand InsertLicenseCommand => new(() =>
    {
        CloseWindowAndPopups();
        VersionUtility.ShowPlatinumActivationWindow();
    });

    /// <summary>
    /// Both the window and the popup are closed before the next UI is shown, so the new dialog does
    /// not stack on the old ones.
    /// </summary>
    private void CloseWindowAndPopups()
    {
        _window.Close();
        PopupUtility.ClosePopup();
    }
}
