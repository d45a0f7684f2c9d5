/*
 * A WPF control whose turbine-change click first runs a cancel handler supplied by the host
 * through a dependency property, then opens a turbine selection popup.
 */
using System.Windows;
using DrataRa.Enums;
using DrataRa.Services;

namespace DrataRa.Views
{
    public partial class DeviceAndTurbineInfoUserControl : DesertUserControl
    {
        public DeviceAndTurbineInfoUserControl()
        {
            InitializeComponent();
        }

        public RoutedEventHandler CancelTestRoutedEventHadler
        {
            get { return (RoutedEventHandler)GetValue(CancelTestRoutedEventHadlerProperty); }
            set { SetValue(CancelTestRoutedEventHadlerProperty, value); }
        }

        /// <summary>
        /// Defaults to null, so an unset handler makes the click skip the cancel step and only open
        /// the popup.
        /// </summary>
        public static DependencyProperty CancelTestRoutedEventHadlerProperty =
            DependencyProperty.Register("CancelTestRoutedEventHadler", typeof(RoutedEventHandler),
                typeof(DeviceAndTurbineInfoUserControl),
                new FrameworkPropertyMetadata(null));

        private void TurbineChangeClick(object sender, RoutedEventArgs e)
        {
            CancelTestRoutedEventHadler?.Invoke(sender, e);
                // Runs after the handler returns, so the host's cancel work finishes first.
                PopupUtility.ShowNewPopup(new TurbineSelectionPopup(), PopupType.GENERAL_POPUP);
        }
    }
}
