/*
 * Floating window that hosts a given incentive control and wires the legend's drag, close and zoom
 * handles. It raises IncentiveWindowOpened as true on load and false on closing.
 */
using DrataRa.Enums;

namespace DrataRa.Views
{
    public partial class IncentiveWindow : BaseZoomWindow
    {
        public IncentiveWindow(IncentiveUserControl incentive)
            : base(false)
        {
            InitializeComponent();
            // Placed 100 pixels below the main window's top, with its left edge at the main
            // window's horizontal middle.
            Top = MainWindow.Instance.Top + 100;
            Left = MainWindow.Instance.Left + (MainWindow.Instance.Width / 2);
            Loaded += (sender, e) => {
                incentiveContent.Content = incentive;
                legend.dragBorder.MouseLeftButtonDown += ChartWindowMove;
                legend.closeZoomOut.MouseLeftButtonDown += CloseZoomWindow;
                legend.zoomIn.MouseLeftButtonDown += ZoomIn;
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IncentiveWindowOpened, true);
            };
            Closing += (sender, e) => {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IncentiveWindowOpened, false);
            };
        }
    }
}
