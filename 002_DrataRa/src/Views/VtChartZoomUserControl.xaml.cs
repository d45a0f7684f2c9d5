// Enlarged Vt chart of a spirometry session in its own window, built like BronchoChallengeChartZoomUserControl.
using RenraLio;
using BradeRio;

namespace DrataRa.Views
{
    public partial class VtChartZoomUserControl : BaseZoomWindow
    {
        public VtChartZoomUserControl(SessionSpiro session, ChartType chartType) : base(true)
        {
            InitializeComponent();
            // The session becomes the DataContext, so the XAML bindings show its data.
            DataContext = session;
            // The legend's drag border, close and zoom-in parts are wired only once the control
            // has loaded. After that, the chart is filled for this session and chart type.
            Loaded += (a, b) =>
            {
                legend.dragBorder.MouseLeftButtonDown += ChartWindowMove;
                legend.closeZoomOut.MouseLeftButtonDown += CloseZoomWindow;
                legend.zoomIn.MouseLeftButtonDown += ZoomIn;
                ChartZoomUserControlLoaded(session, chart, chartType);
            };
        }
    }
}
