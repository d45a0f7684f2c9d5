/*
 * Lets the user edit artefact bands on a copy of an oximetry chart and saves the result as
 * per-point artefact flags on the session's curve points. The chart is set up in the Loaded
 * handler by copying bands from the source chart and making them resizable, and the Unloaded
 * handler removes the same subscriptions. Zoom methods set the minutes per view, ask the chart to
 * zoom, and size the scroll bar; moving the scroll bar slides the chart by a number of curve
 * points. Closing asks for confirmation: on confirm, each curve point is flagged as inside or
 * outside the bands and written to the store, and on cancel the window closes without saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;
using RenraLio;
using System.Windows;
using DrataRa.Extensions;
using DrataRa.Interfaces.UnitsOfWork;
using System.Windows.Input;

namespace DrataRa.Views
{
    /// <summary>
    /// Curve chart edit artefact.
    /// </summary>
    public partial class OxiChartEditArtefacts : BaseEditChart
    {
        #region Fields
        /// <summary>
        /// Session whose TrialOxi curve points get flagged and saved; its duration, point count and
        /// time step also drive zoom and scrolling.
        /// </summary>
        private readonly SessionOxi sessionOxi;

        /// <summary>
        /// Raised only after the store reports a nonzero update result, just before the window
        /// closes.
        /// </summary>
        public EventHandler OnSaveData;

        /// <summary>
        /// -1 means no position; a value above zero is used by RecalculateTheScrollBarPosition as
        /// the new offset. Every zoom method resets it to -1.
        /// </summary>
        private double MouseToolPosition = -1;

        /// <summary>
        /// Minutes shown per view: 60, 5 or 1, or 0 for the full view. SetScrollBar divides by it,
        /// so it is only called while this is nonzero.
        /// </summary>
        private int ZoomMin;

        /// <summary>
        /// Offset in curve points, derived from the scroll bar value and passed to SlideByOffset.
        /// </summary>
        private double ActualOffset;

        WindowPopupConfirm popupConfirm;
        #endregion Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OxiChartEditArtefacts"/> class.
        /// </summary>
        /// <param name="session">Session whose artefacts will be viewed.</param>
        /// <param name="chartType">Chart type.</param>
        /// <param name="chartSource">Data source chart.</param>
        public OxiChartEditArtefacts(SessionOxi session, ChartType chartType,
                                     RenraLio.TeeChartUserControl chartSource)
            : base(disableWindow: true)
        {
            // Stored before InitializeComponent, so the session is available to any handler that
            // runs while the window is built.
            this.sessionOxi = session;
            this.InitializeComponent();
            this.DataContext = session;

            // Chart setup waits for Loaded so that the named legend and chart controls exist.
            this.Loaded += (sender, e) =>
            {
                this.legend.dragBorder.MouseLeftButtonDown += this.ChartWindowMove;
                this.legend.closeZoomOut.MouseLeftButtonDown += this.CloseWindow;
                this.legend.zoomIn.MouseLeftButtonDown += this.ZoomIn;

                this.ChartEditUserControlLoaded(this.chartOxi, chartType, chartSource);

                // 6MWT trials copy their bands with phases in two colours; all other trials copy
                // only the artefact bands, in pink.
                if (session.TrialOxi.TrialSubType == TrialSubTypeCode.Oxi6MWT)
                {
                    chartSource.CloneBandWithPhase(this.chartOxi, ResourcesUtility.FirstBlueColor, (ResourcesUtility.FirstPinkBrush as System.Windows.Media.SolidColorBrush).Color);
                }
                else
                {
                    chartSource.CloneBandArtefacts(this.chartOxi, (ResourcesUtility.FirstPinkBrush as System.Windows.Media.SolidColorBrush).Color);
                }
                
                this.chartOxi.SetBandArtefactsResizable(Properties.AppResources.Delete);

                this.chartOxi.SetOxyCursor();

                this.chartOxi.MouseMove += this.ChartMouseMove;

                this.chartOxi.ToolTip = Properties.AppResources2.ToolTipEditArtefacts;
                // With no curve points the date text is left unchanged.
                if (session.TrialOxi.CurvePoints.Count > 0)
                {
                    DateTime DateTimeLocal = session.TrialOxi.CurvePoints[0].TimeStamp;
                    DateTimeOxy.Text = DateTimeLocal.ToTrialFormat();
                }
            };

            // Removes exactly what Loaded added, so reloading the window does not subscribe the
            // handlers twice.
            this.Unloaded += (sender, e) =>
            {
                this.chartOxi.UnSetBandArtefactsResizable();

                this.legend.dragBorder.MouseLeftButtonDown -= this.ChartWindowMove;
                this.legend.closeZoomOut.MouseLeftButtonDown -= this.CloseWindow;
                this.legend.zoomIn.MouseLeftButtonDown -= this.ZoomIn;

                this.chartOxi.MouseMove -= this.ChartMouseMove;
            };
        }
        #endregion Constructor

        #region Events    
        private void CloseWindow(object sender, MouseButtonEventArgs e)
        {
            popupConfirm = new WindowPopupConfirm(this);
            popupConfirm.OnConfirm += OnConfirmWindow;
            popupConfirm.OnCancel += OnCancelWindow;
            // ShowDialog blocks until the popup closes, so the window stays dimmed only while the
            // user decides. Its earlier opacity is then restored, whichever choice the user made.
            var previousOpacity = this.Opacity;
            this.Opacity = 0.7;
            popupConfirm.ShowDialog();
            this.Opacity = previousOpacity;
        }

        private void OnConfirmWindow(object sender, EventArgs e)
        {
            // The points are flagged first and then saved asynchronously; the window closes only
            // once the save succeeds.
            var modifiedCurvePoints = this.SetCurvePointsValue();
            UpdateCurvePoints(modifiedCurvePoints);
        }
        private void OnCancelWindow(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Set the curve points with the zones considered artifacts.
        /// </summary>
        /// <returns>Modified curve points.</returns>
        private List<CurvePointOxi> SetCurvePointsValue()
        {
            // index always matches the position of curvePoint in the new list, because exactly one
            // point is added per iteration.
            int index = 0;
            var modifiedCurvePoints = new List<CurvePointOxi>();

            var artefactsBetween = this.chartOxi.GetBands();
            foreach (var curvePoint in this.sessionOxi.TrialOxi.CurvePoints.Cast<CurvePointOxi>())
            {
                // The list holds the session's own point objects, so setting ArtefactPoint below
                // also changes the points in sessionOxi.
                modifiedCurvePoints.Add(curvePoint);
                var pointAxisX = curvePoint.TimeStamp.ToOADate();
                // Every point is cleared first, so a point left outside all bands loses any
                // earlier flag.
                modifiedCurvePoints[index].ArtefactPoint = 0;

                foreach (var item in artefactsBetween)
                {
                    // Band bounds are compared in OLE Automation date units and are inclusive.
                    // Only bands whose first value is 1 count. For example, a band from 10.2 to
                    // 10.4 flags a point at exactly 10.4, and the loop stops at the first band
                    // that matches.
                    if (item.Item1.Item1 == 1 && pointAxisX >= item.Item2 && pointAxisX <= item.Item3)
                    {
                        modifiedCurvePoints[index].ArtefactPoint = 1;
                        break;
                    }
                }

                index++;
            }

            return modifiedCurvePoints;
        }

        private async void UpdateCurvePoints(List<CurvePointOxi> newCurvePoint)
        {
            // The unit of work is disposed only after the awaited update has finished.
            using (IOximetryUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>())
            {
                var responseBD = await unitOfWork.UpdateCurvePoints(this.sessionOxi.TrialOxi.Id, newCurvePoint);

                // A zero result returns without raising OnSaveData and without closing the window.
                if (responseBD == 0)
                    return;

                this.OnSaveData?.Invoke(this, new EventArgs());
                this.Close();
            }
        }

        /// <summary>
        /// Moves the cursor of the chart to the pointer and writes the values nearest to it.
        /// </summary>
        private void ChartMouseMove(object sender, MouseEventArgs e)
        {
            double offset = this.chartOxi.CalcXValueFromMouse(e.GetPosition(this.chartOxi).X);
            this.chartOxi.SetOxyCursorValue(offset);
            this.WriteNearestValue(offset);
        }

        /// <summary>
        /// Writes on the screen the heart rate and SpO2 values, which are closest to the value at the time specified by the offset.
        /// </summary>
        /// <param name="offset">Instant of time.</param>
        private void WriteNearestValue(double offset)
        {
            // Check if there is data to show on the charts
            if (!this.chartOxi.Series.Any())
            {
                return;
            }

            List<CurvePoint> curvePointPlotted = this.sessionOxi.Trials[0].CurvePoints;
            if (!curvePointPlotted.Any())
            {
                return;
            }

            int heartRate = 0;
            int spO2 = 0;
            Steema.TeeChart.WPF.Styles.Series firstSeries = this.chartOxi.Series[0];
            DateTime myDateTime = curvePointPlotted[0].TimeStamp;

            // Walks the first series in order and keeps the last point whose X value is at or
            // below offset; the labels are written at the first point past offset. If every X
            // value is at or below offset, the loop ends without writing anything. If the first X
            // value is already past offset, the labels show 0 and the first timestamp.
            for (int index = 0; index <= firstSeries.Count - 1; index++)
            {
                if (firstSeries.XValues[index] <= offset && index < curvePointPlotted.Count)
                {
                    CurvePointOxi curvePointOxi = curvePointPlotted[index] as CurvePointOxi;
                    heartRate = curvePointOxi.HeartRate;
                    spO2 = curvePointOxi.SpO2;
                    myDateTime = curvePointOxi.TimeStamp;
                }
                else
                {
                    this.BpmTextRun.LabelText = heartRate.ToString();
                    this.Spo2TextRun.LabelText = spO2.ToString();
                    DateTimeOxy.Text = myDateTime.ToTrialFormat();

                    break;
                }
            }
        }

        /// <summary>
        /// Sets all zoom buttons disabled.
        /// </summary>
        private void SetAllZoomButtonsDisabled()
        {
            this.zoom1.IsSelected = false;
            this.zoom5.IsSelected = false;
            this.zoom60.IsSelected = false;
            this.zoomFull.IsSelected = false;
        }

        /// <summary>
        /// Recalculates scroll bar position for a new zoom.
        /// </summary>
        /// <param name="newZoom">Zoom to recalculate.</param>
        private void RecalculateTheScrollBarPosition(int newZoom)
        {
            // A stored mouse position takes priority over the current offset.
            if (MouseToolPosition > 0)
                ActualOffset = MouseToolPosition;

            if (ActualOffset == 0)
                return;

            // With no mouse position, the offset is reset, so the scroll bar goes back to the
            // start.
            if (MouseToolPosition == -1)
                ActualOffset = 0;

            // Gives curve points per scroll step, because the division by minutes is done in
            // double. Example: 3600 points over 60 minutes at zoom 5 gives 300, so an offset of
            // 900 gives a bar value of 3. Setting Value raises ValueChanged, which slides the
            // chart.
            var minutesExam = this.sessionOxi.TrialOxi.CurvePoints.Count * newZoom / this.sessionOxi.TrialOxi.Duration.TotalMinutes;
            var newValueBar = this.ActualOffset / minutesExam;
            ChartScrollBar.Value = newValueBar;
        }

        /// <summary>
        /// Sets the scroll bar.
        /// </summary>
        private void SetScrollBar()
        {
            // For a 60-minute exam, zoom 5 gives a maximum of 11, and zoom 60 gives 0, which hides
            // the bar.
            var scrollBarMaxValue = this.sessionOxi.TrialOxi.Duration.TotalMinutes / this.ZoomMin - 1;
            this.ChartScrollBar.Minimum = 0;

            this.RecalculateTheScrollBarPosition(this.ZoomMin);

            this.ChartScrollBar.Maximum = scrollBarMaxValue;
            this.ChartScrollBar.Visibility = this.ChartScrollBar.Maximum > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Sets the none zoom.
        /// </summary>
        private void SetNoZoom(bool isFirstView = false)
        {
            // ZoomMin is zeroed before Value is reset, so the ValueChanged slide it may trigger
            // computes an offset of 0.
            this.ZoomMin = 0;
            this.ChartScrollBar.Maximum = 0;
            this.ChartScrollBar.Value = 0; 
            // On the first view the chart zoom call is skipped and only the controls are reset.
            if(!isFirstView)
                this.chartOxi?.SetZoomAndGetIntervalDates(0, (int)this.sessionOxi.TrialOxi.TimeStep_sec);
            this.ChartScrollBar.Visibility = Visibility.Hidden;
            this.SetAllZoomButtonsDisabled();
            this.zoomFull.IsSelected = true;
            this.MouseToolPosition = -1;
        }

        /// <summary>
        /// Zooms to 60 Minutes.
        /// </summary>
        private void Zoom60Minutes()
        {
            if (!this.zoom60.IsEnabled)
                return;

            var secStep = this.sessionOxi.TrialOxi.TimeStep_sec;

            this.ZoomMin = 60;
            // Level codes passed to the chart are 0 for full view, 1 for 60 minutes, 2 for 5
            // minutes and 3 for 1 minute.
            this.chartOxi?.SetZoomAndGetIntervalDates(1, secStep);
            this.SetScrollBar();
            this.SetAllZoomButtonsDisabled();
            this.zoom60.IsSelected = true;
            this.chartOxi.SetOxyCursor();

            // SetScrollBar has already repositioned the bar once; this repeats it with the mouse
            // position before clearing it.
            if (MouseToolPosition > 0)
            {
                this.RecalculateTheScrollBarPosition(this.ZoomMin);
            }
            MouseToolPosition = -1;
        }

        /// <summary>
        /// Zooms 5 Minutes.
        /// </summary>
        private void Zoom5Minutes()
        {
            if (!zoom5.IsEnabled)
                return;

            this.ZoomMin = 5;
            // Same sequence as Zoom60Minutes, with level code 2.
            this.chartOxi?.SetZoomAndGetIntervalDates(2, (int)this.sessionOxi.TrialOxi.TimeStep_sec);
            this.SetScrollBar();
            this.SetAllZoomButtonsDisabled();
            this.zoom5.IsSelected = true;
            this.chartOxi.SetOxyCursor();

            if (MouseToolPosition > 0)
            {
                this.RecalculateTheScrollBarPosition(this.ZoomMin);
            }
            MouseToolPosition = -1;
        }

        /// <summary>
        /// Zooms 1 Minute.
        /// </summary>
        private void Zoom1Minute()
        {
            if (!this.zoom1.IsEnabled)
                return;

            ZoomMin = 1;
            // Level code 3, the narrowest view.
            this.chartOxi?.SetZoomAndGetIntervalDates(3, (int)this.sessionOxi.TrialOxi.TimeStep_sec);

            this.SetScrollBar();
            this.SetAllZoomButtonsDisabled();
            this.zoom1.IsSelected = true;
            this.chartOxi?.SetOxyCursor();

            if (MouseToolPosition > 0)
            {
                this.RecalculateTheScrollBarPosition(this.ZoomMin);
            }
            MouseToolPosition = -1;
        }    

        /// <summary>
        /// Displaces the chart.
        /// </summary>
        private void SlideChart()
        {    
            // Inverse of RecalculateTheScrollBarPosition: 300 points per step × value 3 = 900. In
            // the full view ZoomMin is 0, so the offset is 0.
            var minutesExam = this.sessionOxi.TrialOxi.CurvePoints.Count * this.ZoomMin / this.sessionOxi.TrialOxi.Duration.TotalMinutes;
            this.ActualOffset = minutesExam * this.ChartScrollBar.Value;
            // The offset is truncated to a whole number of points.
            this.chartOxi.SlideByOffset((int)ActualOffset);
        }
        #endregion Events

        private void DesertImagelessButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Zoom1Minute();
        }

        /// <summary>
        /// Wired to the scroll bar in XAML, so setting Value in code slides the chart too.
        /// </summary>
        private void ChartScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.SlideChart();
        }

        private void button1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Zoom5Minutes();
        }

        private void DesertImagelessButton_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            this.Zoom60Minutes();
        }

        /// <summary>
        /// Returns to the full view with the chart zoom applied, because isFirstView is false here.
        /// </summary>
        private void DesertImagelessButton_MouseDown_2(object sender, MouseButtonEventArgs e)
        {
            this.SetNoZoom();
        }
    }
}
