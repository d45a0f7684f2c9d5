/*
 * Window contract for showing a popup of a given PopupType and closing it.
 */
using System.Windows;
using DrataRa.Enums;

namespace DrataRa;

public interface IMainWindow
{
    void ShowPopup(FrameworkElement content, PopupType popupType);
    void ClosePopup();
}
