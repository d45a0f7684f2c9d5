/*
 * Static gateway through which screens open and close popups on a single main window. Two public
 * flags gate it: OtherPopupAreNotAllowed makes ShowNewPopup do nothing, and PopupCanBeClosed makes
 * ClosePopup do nothing. A successful close raises PopupClosed once and then drops its
 * subscribers, while the yes and no events keep theirs.
 */
using System;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Interfaces;
using DrataRa.Views;

namespace DrataRa.Services
{
    public static class PopupUtility
    {
        public static event Action<bool> PopupClosed;
        public static event Action<bool> PressYesAndClose;
        public static event Action<bool> PressNoAndClose;
        private static IMainWindow _mainWindow;

        public static bool OtherPopupAreNotAllowed;
        public static bool PopupCanBeClosed;

        static PopupUtility()
        {
            PopupCanBeClosed = true;
            // The window defaults to MainWindow.Instance, and SetMainWindow can replace it for
            // showing and closing. IsPopupOpened, PushPopup and PopPopup always use
            // MainWindow.Instance.
            _mainWindow = MainWindow.Instance;
        }

        public static void SetMainWindow(IMainWindow mainWindow)
        {
            _mainWindow = mainWindow;
        }

        public static void ShowNewPopup(FrameworkElement content, PopupType popupType = PopupType.GENERAL_POPUP)
        {
            if (OtherPopupAreNotAllowed)
                return;
            _mainWindow.ShowPopup(content, popupType);
        }

        public static void AvoidOtherPopups(bool avoidPopups)
        {
            OtherPopupAreNotAllowed = avoidPopups;
        }

        public static void PreventForClosing(bool prevent)
        {
            PopupCanBeClosed = !prevent;
        }

        public static bool IsPopupOpened()
        {
            return MainWindow.Instance.popupControl.Content != null;
        }

        public static void ClosePopup(bool isConfirmed = false)
        {
            if (!PopupCanBeClosed)
                return;
            _mainWindow.ClosePopup();
            PopupClosed?.Invoke(isConfirmed);
            // Handlers attached for one popup are discarded here, so they cannot fire again when a
            // later popup closes.
            PopupClosed = null;
            // Closing lifts the block on new popups, so a blocking popup releases it simply by
            // closing.
            AvoidOtherPopups(false);
        }

        public static void AcceptAndClose()
        {
            // PopupClosed receives false here. The yes event below is raised even when ClosePopup
            // returned early because closing was prevented.
            ClosePopup();
            PressYesAndClose?.Invoke(true);
        }

        public static void RefuseAndClose()
        {
            ClosePopup();
            PressNoAndClose?.Invoke(true);
        }

        internal static void PushPopup(FrameworkElement content, PopupType popupType)
        {
            MainWindow.Instance.Push(content, popupType);
        }

        internal static void PopPopup()
        {
            MainWindow.Instance.Pop();
        }
    }
}
