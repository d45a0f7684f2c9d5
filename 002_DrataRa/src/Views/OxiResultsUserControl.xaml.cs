/*
 * Shows the results of one oximetry session through a view model resolved from the dependency
 * injector. Each time the view model reports a selection change, the control reloads the full
 * oximetry chart and fills the duration texts. For sessions flagged Is6WT, IsSleep or IsHolter it
 * also rebuilds a position Gantt chart and a movement/step line chart from the session's curve
 * points. Zoom, slide and cursor changes on the full chart are mirrored onto those two bar charts.
 * Borg-scale edits are saved through the view model on the dispatcher, and event subscriptions
 * live only between Loaded and Unloaded.
 */
using JalbeRo.Views;
using BradeRio;
using ObreVan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views.OximetryExam.Results.Charts;
using static DrataRa.AppEventsNotificationCenter<DrataRa.Enums.DesertEvent>;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for OxiResultsUserControl.xaml
    /// </summary>
    public partial class OxiResultsUserControl : DesertUserControl
    {
        /// <summary>
        /// Set only by InitializeData and null until then, which is why ChangeSelection and the
        /// removal refresh test it with ?. before use.
        /// </summary>
        private ViewModels.OximetryExam.Results.OxiResultsViewModel _viewModel;

        /// <summary>
        /// Binds no data: the caller must call InitializeData before the control loads, otherwise
        /// no view model is set and no Loaded or Unloaded handlers are attached.
        /// </summary>
        public OxiResultsUserControl()
        {
            InitializeComponent();
            InitializeFullOximetryChart();
        }

        /// <summary>
        /// Binds the data before hooking the chart handlers; both arguments are only captured here
        /// and are used when the control loads.
        /// </summary>
        public OxiResultsUserControl(int sessionOxiId, bool lastTest = false)
        {
            InitializeComponent();
            InitializeData(sessionOxiId, lastTest);
            InitializeFullOximetryChart();
        }

        /// <summary>
        /// Each call resolves a fresh view model and attaches one more pair of Loaded and Unloaded
        /// handlers.
        /// </summary>
        public void InitializeData(int sessionOxiId = 0, bool lastTest = false)
        {
            _viewModel = DrataRaDependencyInjector.Instance.Resolve<ViewModels.OximetryExam.Results.OxiResultsViewModel>();
            DataContext = _viewModel;

            // An oximetry session already selected elsewhere overrides both arguments: with
            // session 7 selected, a call with (12, true) loads session 7 with lastTest false.
            if (SelectedPatientUtility.CurrentSelectedSession != null && SelectedPatientUtility.CurrentSelectedSession.SessionType == SessionType.Oximetry)
            {
                sessionOxiId = SelectedPatientUtility.CurrentSelectedSession.Id;
                lastTest = false;
            }

            // The selection handler is attached at once, while the four Borg handlers are attached
            // only while the control is loaded.
            _viewModel.OnChangeSelection += ChangeSelection;
            // The test's phases and artefacts are edited (and saved) in the full chart's edit mode
            _viewModel.OnButtonEditPhases += () => _viewModel.OpenEditOximetryCommand.Execute(null);
            _viewModel.OnButtonEditArtefacts += () => _viewModel.OpenEditOximetryCommand.Execute(null);

            // ChangeSelection runs first against whatever session is current, and with none it
            // disables the notes control. The session list is then loaded on the dispatcher before
            // the requested session is picked by id.
            Loaded += async (a, b) =>
            {
                _viewModel.OnChangeDyspneaStart += ChangeDyspneaStart;
                _viewModel.OnChangeDyspneaEnd += ChangeDyspneaEnd;
                _viewModel.OnChangeFatigueStart += ChangeFatigueStart;
                _viewModel.OnChangeFatigueEnd += ChangeFatigueEnd;

                ChangeSelection();

                await Application.Current.Dispatcher.InvokeAsync(_viewModel.LoadAllSessionsAsync);

                _viewModel.LoadSessionById(sessionOxiId, lastTest);

                // App-wide events are received only while loaded, so a detached control ignores
                // the space bar and chart refreshes.
                SubscribeToEvent(DesertEvent.ApplicationKeyDownSpaceBar, this);
                SubscribeToEvent(DesertEvent.RefreshOximetryChartAfterRemoval, this);
            };

            // Mirrors Loaded exactly, so a control that is loaded again does not receive each
            // view-model event twice.
            Unloaded += (a, b) =>
            {
                _viewModel.OnChangeDyspneaStart -= ChangeDyspneaStart;
                _viewModel.OnChangeDyspneaEnd -= ChangeDyspneaEnd;
                _viewModel.OnChangeFatigueStart -= ChangeFatigueStart;
                _viewModel.OnChangeFatigueEnd -= ChangeFatigueEnd;

                UnsubscribeToEvent(DesertEvent.ApplicationKeyDownSpaceBar, this);
                UnsubscribeToEvent(DesertEvent.RefreshOximetryChartAfterRemoval, this);
            };
        }

        /// <summary>
        /// Called by both constructors, so these two handlers are attached exactly once per
        /// instance.
        /// </summary>
        private void InitializeFullOximetryChart()
        {
            FullOximetryChart.OnChangeZoomAndSlide += ChangeZoomAndPositionForCharts;
            FullOximetryChart.OnCursorMove += ChangeCursorForCharts;
        }

        private void ChangeSelection()
        {
            // Notes can be edited only for a session with a positive Id; with no session they are
            // disabled and nothing else is refreshed.
            if (_viewModel?.CurrentSession == null)
            {
                controlNotes.IsEnabled = false;
            }
            else
            {
                controlNotes.IsEnabled = _viewModel.CurrentSession.Model.Id > 0;
            }

            if (_viewModel?.CurrentSession == null)
            {
                return;
            }

            FullOximetryChart.LoadCharts(_viewModel.CurrentSession.Model.TrialOxi.Id, false);
            // NaN width and height mean Auto in WPF, so together with Stretch the chart fills its
            // container.
            FullOximetryChart.Height = Double.NaN;
            FullOximetryChart.VerticalAlignment = VerticalAlignment.Stretch;
            FullOximetryChart.Width = Double.NaN;
            FullOximetryChart.HorizontalAlignment = HorizontalAlignment.Stretch;

            // Duration is the last timestamp minus the first, e.g. 10:00:00 to 10:06:30 shows
            // 00:06:30; "hh" drops whole days, so 25 hours shows 01:00:00. With fewer than two
            // points the text is left unchanged.
            var curvePoints = _viewModel.CurrentSession.Model.TrialOxi.CurvePoints;
            if (curvePoints != null && curvePoints.Count > 1)
            {
                var duration = curvePoints[curvePoints.Count - 1].TimeStamp - curvePoints[0].TimeStamp;
                TimeTextRun.Text = duration.ToString(@"hh\:mm\:ss");
            }

            // The walk time parameter is in seconds, e.g. 360 shows 00:06:00; if the analysis has
            // no such parameter the text keeps its previous value.
            if (_viewModel.CurrentSession.Model.TrialOxi.TrialSubType == TrialSubTypeCode.Oxi6MWT)
            {
                var test6 = new WalkTestAnalysis().Get6MwtParams(_viewModel.CurrentSession.Model.TrialOxi,
                                                                 _viewModel.CurrentSession.Model.TrialOxi.TimeStep_sec,
                                                                 _viewModel.CurrentSession.Model.TrialOxi.Session.Patient.Height,
                                                                 _viewModel.CurrentSession.Model.TrialOxi.Session.Patient.Weight);
                var extraPx =
                    test6.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_TIME);
                if (extraPx != null)
                {
                    TimeTextAnalysis.Text = TimeSpan.FromSeconds(extraPx.MeasuredValue).ToString(@"hh\:mm\:ss");
                }
            }

            // New chart instances are built on every selection change and replace the earlier ones
            // in their borders below.
            if (_viewModel.Is6WT || _viewModel.IsSleep || _viewModel.IsHolter)
            {
                // Set Bar charts
                OxiBarChartPosition = new TeeChartUserControl();
                OxiBarChartPosition.Initialize(new JalbeRo.Services.ChartConfiguration(){ ChartType = RenraLio.ChartType.OXY_Position });
                OxiBarChartPosition.AddGantt(0, 3, false, 0);

                OxiBarChartMovements = new TeeChartUserControl();
                OxiBarChartMovements.Initialize(new JalbeRo.Services.ChartConfiguration() { ChartType = RenraLio.ChartType.OXY_Vmu });
                OxiBarChartMovements.AddOxyLine(0, 2, false, 0);
                OxiBarChartMovements.AddOxyLine(1, 3, false, 0);
                OxiBarChartMovements.SetLineColor(0, ValneviaUtilities.ResourcesUtility.GetColorWrapper("SpirometryCurveColor4"));
                OxiBarChartMovements.SetLineColor(1, ValneviaUtilities.ResourcesUtility.GetColorWrapper("SecondaryColor"));

                var mColor1 = ValneviaUtilities.ResourcesUtility.GetColorWrapper("SpirometryCurveColor4").MediaColor;
                var mColor2 = ValneviaUtilities.ResourcesUtility.GetColorWrapper("SecondaryColor").MediaColor;

                // Both charts share one x range, first to last curve timestamp, as OLE Automation
                // dates.
                if (_viewModel.CurrentSession.Model.Trials.Count > 0)
                {
                    DateTime tMin = DateTime.MinValue;
                    DateTime tMax = DateTime.MinValue;

                    if (_viewModel.CurrentSession.Model.TrialOxi.CurvePoints.Any())
                    {
                        tMin = _viewModel.CurrentSession.Model.TrialOxi.CurvePoints[0].TimeStamp;
                        var cp = _viewModel.CurrentSession.Model.TrialOxi.CurvePoints;
                        tMax = cp[^1].TimeStamp;
                    }

                    OxiBarChartPosition.SetAxisMinMax(0, tMin.ToOADate(), tMax.ToOADate());
                    OxiBarChartMovements.SetAxisMinMax(0, tMin.ToOADate(), tMax.ToOADate());

                    CurvePointOxi curvePoint = (CurvePointOxi)_viewModel.CurrentSession.Model.TrialOxi.CurvePoints[0];
                    // Rows are stored reversed: a Position of 0 is drawn in row 5 and a Position
                    // of 5 in row 0, matching the colour and label indexes set below.
                    var position = 5 - (int)curvePoint.Position;
                    DateTime initTime = curvePoint.TimeStamp;
                    DateTime endTime = curvePoint.TimeStamp;

                    var pxPrev = 0f;
                    var walkPrev = 0f;
                    var vmPrev = 0f;
                    var vmMax = 0f;
                    // Run-length encodes positions: a point in the same row extends endTime, and a
                    // row change emits the open segment and starts a new one at the current point.
                    // For example, rows 2, 2, 2, 4 at t0 to t3 emit (t0, t2, row 2) at t3.
                    foreach (var cPoint in _viewModel.CurrentSession.Model.TrialOxi.CurvePoints)
                    {
                        var cPointOx = (CurvePointOxi)cPoint;
                        var actPx = 5 - (int)cPointOx.Position;
                        if (actPx == position)
                        {
                            endTime = cPoint.TimeStamp;
                        }
                        else
                        {
                            OxiBarChartPosition.AddGanttPoint(0, initTime, endTime, position);
                            initTime = cPoint.TimeStamp;
                            position = actPx;
                        }

                        // A VMU of zero or less repeats the last positive value, so 120, 0, 90
                        // plots 120, 120, 90; vmMax keeps the peak for the axis.
                        if (cPointOx.VMU > 0)
                        {
                            vmPrev = (float)cPointOx.VMU;
                            if (vmPrev > vmMax)
                            {
                                vmMax = vmPrev;
                            }
                        }

                        OxiBarChartMovements.AddColoredPoint(0, cPointOx.TimeStamp, vmPrev, mColor1);
                        if (cPointOx.WalkStepIncrement > 0)
                        {
                            // Only the low four bits of each increment are added, so 0x13 adds 3,
                            // and the plotted step count is a running total.
                            walkPrev += cPointOx.WalkStepIncrement & 0xf;
                        }

                        OxiBarChartMovements.AddColoredPoint(1, cPointOx.TimeStamp, walkPrev, mColor2);
                    }

                    // After a row change endTime still holds the previous run's end, so it passes
                    // initTime only once the last run has a second point; a final run of one point
                    // draws no segment.
                    if (initTime.ToOADate() < endTime.ToOADate())
                    {
                        var cp = _viewModel.CurrentSession.Model.TrialOxi.CurvePoints;
                        endTime = cp[^1].TimeStamp;
                        OxiBarChartPosition.AddGanttPoint(0, initTime, endTime, position);
                    }

                    // The VMU axis is widened only when the peak exceeds 400, e.g. 430 gives 0 to
                    // 455; otherwise the chart's own scale is kept.
                    if (vmMax > 400)
                    {
                        OxiBarChartMovements.SetAxisMinMax(2, 0, vmMax + 25);
                    }

                    // The step axis always reaches 50 past the final running total.
                    OxiBarChartMovements.SetAxisMinMax(3, 0, walkPrev + 50);
                }

                // One colour per reversed position row, indexes 0 to 5.
                OxiBarChartPosition.SetGantColor(0, 0, (ResourcesUtility.ThirdSystemBrush as System.Windows.Media.SolidColorBrush).Color);
                OxiBarChartPosition.SetGantColor(0, 1, (ResourcesUtility.PrimaryBrush as System.Windows.Media.SolidColorBrush).Color);
                OxiBarChartPosition.SetGantColor(0, 2, (ResourcesUtility.SecondaryBrush as System.Windows.Media.SolidColorBrush).Color);
                OxiBarChartPosition.SetGantColor(0, 3, (ResourcesUtility.FirstStatusBrush as System.Windows.Media.SolidColorBrush).Color);
                OxiBarChartPosition.SetGantColor(0, 4, (ResourcesUtility.TertiaryBrush as System.Windows.Media.SolidColorBrush).Color);
                OxiBarChartPosition.SetGantColor(0, 5, (ResourcesUtility.SecondStatusBrush as System.Windows.Media.SolidColorBrush).Color);

                // Labels are in row order 0 to 5, matching the reversed rows built above.
                OxiBarChartPosition.SetLabelPositionGraph(new List<string>
                        {
                            AppResources2.BackPos,
                            AppResources2.LeftPos,
                            AppResources2.RightPos,
                            AppResources2.FrontPos,
                            AppResources2.UpPos,
                            AppResources2.WalkPos
                        });

                // Moving the mouse over either bar chart moves the cursor of all three charts;
                // cursors start at 0.
                OxiBarChartPosition.MouseMove += ChartsMouseMove;
                OxiBarChartPosition.SetOxyCursor();
                OxiBarChartPosition.SetOxyCursorValue(0);

                OxiBarChartMovements.MouseMove += ChartsMouseMove;
                OxiBarChartMovements.SetOxyCursor();
                OxiBarChartMovements.SetOxyCursorValue(0);

                OxiBmpChartPositionBorder.Child = OxiBarChartPosition;
                OxiBmpChartMovementsBorder.Child = OxiBarChartMovements;
            }

            // The menu flag is true only for a trial with a positive duration; a null TrialOxi
            // turns the lifted comparison false.
            NotifyEventChanged(DesertEvent.OpenSpO2AvailabilityMenu, _viewModel.CurrentSession.Model.TrialOxi?.Duration.TotalSeconds > 0);
            // A session with a positive Id becomes the globally selected one, and InitializeData
            // prefers it the next time it runs.
            if (_viewModel.CurrentSession.Model.Id > 0)
            {
                SelectedPatientUtility.CurrentSelectedSession = _viewModel.CurrentSession.Model;
                NotifyEventChanged(DesertEvent.ChangeSelectedPatient);
            }
        }

        /// <summary>
        /// Maps the Borg choice to the stored value: 0 to 0, 1 to 5, otherwise (value - 1) * 10, so
        /// 2 gives 10 and 11 gives 100.
        /// </summary>
        private static int GetScaleBorgValueDb(int value)
        {
            switch (value)
            {
                case 0:
                    return 0;
                case 1:
                    return 5;
                default:
                    return (value - 1) * 10;
            }
        }

        /// <summary>
        /// The four Borg handlers queue the save on the dispatcher and return before it finishes;
        /// each one differs only in the TrialOxi property name passed.
        /// </summary>
        private void ChangeDyspneaStart(int value)
        {
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                var valueToSave = GetScaleBorgValueDb(value);
                await _viewModel.SaveTrialOxiProperty(valueToSave, nameof(TrialOxi.DyspneaStart));
            });
        }

        private void ChangeDyspneaEnd(int value)
        {
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                var valueToSave = GetScaleBorgValueDb(value);
                await _viewModel.SaveTrialOxiProperty(valueToSave, nameof(TrialOxi.DyspneaEnd));
            });
        }

        private void ChangeFatigueStart(int value)
        {
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                var valueToSave = GetScaleBorgValueDb(value);
                await _viewModel.SaveTrialOxiProperty(valueToSave, nameof(TrialOxi.FatigueStart));
            });
        }

        private void ChangeFatigueEnd(int value)
        {
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                var valueToSave = GetScaleBorgValueDb(value);
                await _viewModel.SaveTrialOxiProperty(valueToSave, nameof(TrialOxi.FatigueEnd));
            });
        }

        /// <summary>
        /// Null-conditional because the bar charts exist only after a selection change for a 6WT,
        /// sleep or Holter session.
        /// </summary>
        private void ChangeZoomAndPositionForCharts(object sender, (DateTime StarTime, DateTime EndTime) limit)
        {
            OxiBarChartPosition?.SlideByDate(limit.StarTime, limit.EndTime);
            OxiBarChartMovements?.SlideByDate(limit.StarTime, limit.EndTime);
        }

        /// <summary>
        /// Also reached from the space bar with null arguments, which the body never reads. If the
        /// service reports true, the parent's content becomes the realtime control.
        /// </summary>
        private void StartTestButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                bool response = await TestNavigationService.HandleTestStartRequest(TrialTypeCode.Oximetry, null, null);
                if (response && Parent != null)
                {
                    (Parent as ContentControl).Content = new OxiRealtimeUserControl();
                }
            });
        }

        private void ChartsMouseMove(object sender, MouseEventArgs e)
        {
            // The position is measured against the full chart, so all three cursors take the x
            // value under the mouse on the full chart's axis.
            var point = e.GetPosition(FullOximetryChart);
            var actualValue = FullOximetryChart.CalculateXValueFromMouse(point.X);

            FullOximetryChart.SetOximetryChartCursorValue(actualValue);
            OxiBarChartPosition.SetOxyCursorValue(actualValue);
            OxiBarChartMovements.SetOxyCursorValue(actualValue);
        }

        /// <summary>
        /// Copies the full chart's cursor position onto both bar charts.
        /// </summary>
        private void ChangeCursorForCharts(object sender, double offset)
        {
            OxiBarChartMovements.SetOxyCursorValue(offset);
            OxiBarChartPosition.SetOxyCursorValue(offset);
        }

        /// <summary>
        /// The space bar parameter is the KeyEventArgs of the key press. A removal refresh reloads
        /// only the full chart; durations and bar charts keep their previous content.
        /// </summary>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.ApplicationKeyDownSpaceBar:
                    OnKeyPressed(null, (KeyEventArgs)parameter);
                    return;
                case DesertEvent.RefreshOximetryChartAfterRemoval:
                    if(_viewModel?.CurrentSession != null)
                    {
                        FullOximetryChart.LoadCharts(_viewModel.CurrentSession.Model.TrialOxi.Id, false);
                    }
                    return;
            }
        }

        private void OnKeyPressed(object a, KeyEventArgs e)
        {
            // A space pressed while a popup is shown starts no test.
            if (e.Key == Key.Space && !PopupUtility.IsPopupOpened())
            {
                StartTestButton_MouseUp(null, null);
            }
        }
    }
}
