// Compile-only stand-in for Notification.Wpf: the content of a toast and a manager that shows it as a small window
// in the corner of the screen, closed after the given time or on click.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Notification.Wpf.Classes;

namespace Notification.Wpf
{
    public enum NotificationType { None, Error }

    public enum NotificationTextTrimType { NoTrim }

    public enum ImagePosition { Left }

    public class NotificationContent
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationType Type { get; set; }
        public NotificationImage Image { get; set; }
        public bool CloseOnClick { get; set; }
        public Action LeftButtonAction { get; set; }
        public object LeftButtonContent { get; set; }
        public Action RightButtonAction { get; set; }
        public object RightButtonContent { get; set; }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public object Icon { get; set; }
        public TextContentSettings MessageTextSettings { get; set; }
        public TextContentSettings TitleTextSettings { get; set; }
        public uint RowsCount { get; set; }
        public NotificationTextTrimType TrimType { get; set; }
    }

    public class NotificationManager
    {
        private readonly Dispatcher _dispatcher;

        public NotificationManager(Dispatcher dispatcher = null)
        {
            _dispatcher = dispatcher ?? Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// areaName is ignored and each call opens its own window at one fixed spot, so toasts
        /// shown together overlap; Notification.Wpf stacks them in its notification area.
        /// </summary>
        public void Show(object content, string areaName = "", TimeSpan? expirationTime = null)
        {
            _dispatcher.Invoke(() =>
            {
                // Only Title, Message, the colours and CloseOnClick are used; Type, Image, Icon
                // and both buttons with their actions are never shown, unlike Notification.Wpf,
                // which draws them.
                var notification = content as NotificationContent;
                var panel = new StackPanel { Margin = new Thickness(10) };
                panel.Children.Add(new TextBlock { Text = notification?.Title ?? "", FontWeight = FontWeights.Bold, Foreground = notification?.Foreground ?? Brushes.Black });
                panel.Children.Add(new TextBlock { Text = notification?.Message ?? content?.ToString() ?? "", TextWrapping = TextWrapping.Wrap, Foreground = notification?.Foreground ?? Brushes.Black });
                var window = new Window
                {
                    Content = panel,
                    Width = 350,
                    SizeToContent = SizeToContent.Height,
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Background = notification?.Background ?? Brushes.White,
                    Left = SystemParameters.WorkArea.Right - 360,
                    Top = SystemParameters.WorkArea.Bottom - 120
                };
                if (notification?.CloseOnClick ?? true)
                    window.MouseLeftButtonUp += (_, _) => window.Close();
                var timer = new DispatcherTimer { Interval = expirationTime ?? TimeSpan.FromSeconds(5) };
                timer.Tick += (_, _) => { timer.Stop(); window.Close(); };
                window.Show();
                timer.Start();
            });
        }
    }
}

namespace Notification.Wpf.Classes
{
    public class NotificationImage
    {
        public ImageSource Source { get; set; }
        public ImagePosition Position { get; set; }
    }

    public class TextContentSettings
    {
    }
}

namespace Notification.Wpf.Constants
{
    public static class NotificationConstants
    {
        public static object DefaultLeftButtonContent { get; set; } = "Ok";
        public static object DefaultRightButtonContent { get; set; } = "Cancel";
    }
}
