/*
 * Extension methods that place and scale WPF windows, either against the screen work area or
 * against the application's main window. Centering reads ActualWidth and ActualHeight, so the
 * position is only meaningful once the window has been laid out.
 */
using System;
using System.Windows;

namespace DrataRa.Extensions
{
    public static class WindowExtensions
    {
        public static void DrataRaCenterInScreen(this Window window)
        {
            double screenWidth = SystemParameters.WorkArea.Width;
            double screenHeight = SystemParameters.WorkArea.Height;

            // The work-area origin is taken as zero; for example, a work area 1920 wide and a
            // window 800 wide give Left = 560.
            window.Left = (screenWidth / 2) - (window.ActualWidth / 2);
            window.Top = (screenHeight / 2) - (window.ActualHeight / 2);
        }

        public static void EnsureCorrectWindowSizing(this Window window)
        {
            double screenWidth = SystemParameters.WorkArea.Width;
            double screenHeight = SystemParameters.WorkArea.Height;
            double widthRatio = screenWidth / window.Width; 
            double heightRatio = screenHeight / window.Height;
            double scaleFactor = Math.Min(widthRatio, heightRatio);

            // Only shrinks, and keeps the aspect ratio. For example, a 1000x800 window on a
            // 1920x600 work area gets factor 0.75 and becomes 750x600; windows that already fit
            // are left as they are.
            if (scaleFactor < 1)
            {
                window.Width *= scaleFactor;
                window.Height *= scaleFactor;
            }
        }

        public static void ResizeProportionally(this Window window)
        {
            var applicationMainWindow = Application.Current.MainWindow;
            if (applicationMainWindow is null)
            {
                return;
            }

            // Scales by how far the main window's height differs from ViewConstants.WINDOW_HEIGHT,
            // then centers this window vertically over the main window; a main window 1.5 times
            // the constant makes this window 1.5 times taller.
            double heightRatio = Application.Current.MainWindow.Height / ViewConstants.WINDOW_HEIGHT;
            if (heightRatio != 1)
            {
                window.Height *= heightRatio;
                window.Top = applicationMainWindow.Top + ((applicationMainWindow.Height - window.Height) / 2);
            }

            // Same as above for width, then centers this window horizontally over the main window.
            double widthRatio = Application.Current.MainWindow.Width / ViewConstants.WINDOW_WIDTH;
            if (widthRatio != 1)
            {
                window.Width *= widthRatio;
                window.Left = applicationMainWindow.Left + ((applicationMainWindow.Width - window.Width) / 2);
            }
        }
    }
}
