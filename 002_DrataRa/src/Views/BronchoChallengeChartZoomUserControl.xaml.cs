/*
 * Zoom window for a broncho challenge chart, bound to a session. Once loaded, it hooks the
 * legend's drag, close and zoom-in handlers, then passes the session, chart and chart type to the
 * base zoom setup.
 */
using RenraLio;
using BradeRio;

namespace DrataRa.Views {
	/// <summary>
	/// Interaction logic for BronchoChallengeChartZoomUserControl.xaml
	/// </summary>
	public partial class BronchoChallengeChartZoomUserControl : BaseZoomWindow
	{
		public BronchoChallengeChartZoomUserControl(SessionSpiro session, ChartType chartType) : base(true) {
			InitializeComponent();
			this.DataContext = session;
			Loaded += (a, b) => {
				legend.dragBorder.MouseLeftButtonDown += ChartWindowMove;
				legend.closeZoomOut.MouseLeftButtonDown += CloseZoomWindow;
				legend.zoomIn.MouseLeftButtonDown += ZoomIn;

				ChartZoomUserControlLoaded(session, chartBronchoChallenge, chartType);
			};
		}
	}
}
