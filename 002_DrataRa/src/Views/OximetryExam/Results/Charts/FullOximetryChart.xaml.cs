/*
 * Shows one stored oximetry session as three charts that share a time axis: heart rate and SpO2
 * curves with artifact bands, a Gantt chart of phases, and a Gantt chart of oxygen steps.
 * LoadCharts loads the trial on the dispatcher and then builds the phase, oximetry and oxygen
 * charts in that order. It then reveals the grid and applies the full zoom. Zoom buttons and the
 * scroll bar zoom or slide the oximetry chart, and the date range it returns is pushed to the
 * other two charts and to OnChangeZoomAndSlide. In editable mode, saving rebuilds the trial's
 * artifacts, phases and O2 steps from the chart bands before persisting the trial through the unit
 * of work. _trialOxi, _zoomMin, _sessionDuration, _actualOffset and _mouseToolPosition are shared
 * by the loading, zoom, scroll and cursor code.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using RenraLio;
using JalbeRo.Services;
using JalbeRo.Views;
using TeeChartUserControl = JalbeRo.Views.TeeChartUserControl;
using BradeRio;
using SeltaVel;
using ValneviaWpfUtilities.Services;
using DrataRa.Common.ViewModels.PlotHelpers;
using Steema.TeeChart.WPF.Drawing;
using Steema.TeeChart.WPF.Styles;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Oximetry.Interfaces;

namespace DrataRa.Views.OximetryExam.Results.Charts;

public partial class FullOximetryChart : DesertUserControl, IApplicationEventResponder<DesertEvent>
{
    private enum ChartLine
    {
        Hr,
        Sp02
    }

    /// <summary>
    /// These values are cast to int and passed on as they are, so the member order fixes the
    /// numbers: NoZoom is 0, Minutes60 1, Minutes5 2 and Minutes1 3. SetScrollBar,
    /// RecalculateTheScrollBarPosition and SlideChart use these ordinals, not minute counts, so
    /// reordering the members changes the zoom and scroll behaviour.
    /// </summary>
    private enum ZoomType
    {
        NoZoom,
        Minutes60,
        Minutes5,
        Minutes1
    }

    /// <summary>
    /// First item of the band tag tuple that marks a band as an artifact. CheckForArtifacts
    /// collects only bands with this tag, so the value-range band (tag 2) and the background bands
    /// (tag 15) are never saved as artifacts.
    /// </summary>
    private const int ArtifactTag = 1;
    private string _downloadResources = AppResources4.OximetryDownloadChartImage;
    private readonly Color _artifactColor = Color.FromRgb(0, 0, 0);
    private readonly Color _o2StepColor = Color.FromRgb(135, 206, 235);
    private readonly Color _transparentColor = Color.FromArgb(0, 0, 0, 0);
    /// <summary>
    /// Vertical offsets passed to AddGanttPoint for the labels of O2 step bands and phase bands.
    /// </summary>
    private readonly int _o2YBandOffset = -40;
    private readonly int _phaseYBandOffset = -25;
    /// <summary>
    /// The control is sized to these fractions of its parent window; a 1200x800 window gives
    /// 1080x400.
    /// </summary>
    private readonly double _ratioWindowWidth = 0.9;
    private readonly double _ratioWindowHeight = 0.5;
    /// <summary>
    /// Set by LoadCharts and replaced by the result of SaveOximetrySession; most members
    /// dereference it with ! and assume a trial has been loaded.
    /// </summary>
    private TrialOxi? _trialOxi;
    private int _trialOxiId;
    private bool _isEditable;
    /// <summary>
    /// Time from the first to the last curve point, set in LoadOximetryChart; it stays zero when
    /// there are no points.
    /// </summary>
    private TimeSpan _sessionDuration = new TimeSpan(0);
    /// <summary>
    /// -1 means the cursor is free; otherwise it holds a curve-point index taken from
    /// GetNearestValue when a click fixes the cursor.
    /// </summary>
    private double _mouseToolPosition = -1;
    private bool _mouseToolFixed;
    /// <summary>
    /// Slide offset in curve points, computed by SlideChart from the scroll bar and reused by
    /// RecalculateTheScrollBarPosition to place the scroll bar again.
    /// </summary>
    private double _actualOffset;
    private ZoomType _zoomMin = ZoomType.Minutes1;
    private string _savingErrorMessage = string.Empty;
    /// <summary>
    /// Next series index for a phase Gantt. It is incremented for each loaded phase and each added
    /// phase and is never reset, so a reload continues from the previous count.
    /// </summary>
    private int _seriesCounter;

    /// <summary>
    /// Raised with the visible first and last dates after every zoom or slide that returns a range.
    /// </summary>
    public EventHandler<(DateTime FirstDate, DateTime LastDate)>? OnChangeZoomAndSlide { get; set; }
    public EventHandler<double>? OnCursorMove { get; set; }

    /// <summary>
    /// Loads nothing and keeps the grid hidden; LoadCharts must be called before the control shows
    /// anything.
    /// </summary>
    public FullOximetryChart()
    {
        InitializeComponent();
        CustomPhasesButton.Visibility = Visibility.Hidden;
        MainGrid.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Loading waits for Loaded so that Window.GetWindow finds a parent for ResizeComponent. The
    /// resize subscription made on Loaded is removed on Unloaded.
    /// </summary>
    public FullOximetryChart(int trialOxiId, bool isEditable)
    {
        InitializeComponent();
        MainGrid.Visibility = Visibility.Hidden;
        CustomPhasesButton.Visibility = isEditable ? Visibility.Visible : Visibility.Hidden;
        Loaded += (s, e) =>
        {
            LoadCharts(trialOxiId, isEditable);
            ResizeComponent();
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TrialManipulationFullSessionChartResize, this);
        };
        Unloaded += (s, e) => AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.TrialManipulationFullSessionChartResize, this);
    }

    /// <summary>
    /// Sizes the control once and then attaches a SizeChanged handler that keeps it in proportion.
    /// Without a parent window, the size is left unchanged.
    /// </summary>
    public void ResizeComponent()
    {
        var parentWindow = Window.GetWindow(this);
        if (parentWindow != null)
        {
            
            Width = parentWindow.ActualWidth * _ratioWindowWidth;
            Height = parentWindow.ActualHeight * _ratioWindowHeight;

            parentWindow.SizeChanged += (s2, e2) =>
            {
                Width = parentWindow.ActualWidth * _ratioWindowWidth;
                Height = parentWindow.ActualHeight * _ratioWindowHeight;
            };
        }
    }

    /// <summary>
    /// Returns at once: an id of 0 records only the editable flag, and otherwise the work runs
    /// later on the dispatcher. The phase and oxygen charts read CurvePoints[0] and CurvePoints[^1]
    /// without checking, so the trial must have at least one curve point.
    /// </summary>
    public void LoadCharts(int trialOxiId, bool isEditable)
    {
        _isEditable = isEditable;
        if (trialOxiId == 0) return;
        Application.Current.Dispatcher.BeginInvoke(async () =>
        {
            _trialOxiId = trialOxiId;
            using var oximetryUow = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>();
            _trialOxi = await oximetryUow.GetOxiTrialByIdNoTrackAsync(_trialOxiId);
            LoadPhaseChart();
            LoadOximetryChart();
            LoadOxygenChart();
            // Yields briefly before the charts are made visible and zoomed.
            await Task.Delay(50);

            OximetryChart.VerticalAlignment = VerticalAlignment.Stretch;
            OximetryChart.Visibility = Visibility.Visible;
            PhasesChart.Visibility = Visibility.Visible;
            MainGrid.Visibility = Visibility.Visible;
            
            ManageEnablingForButtons();
            // Applies the full range through SetChartsZoom, so the phase and oxygen charts, which
            // are now rebuilt, slide to the same dates and subscribers receive the range.
            SetChartsZoom(ZoomType.NoZoom);
        });
    }

    /// <summary>
    /// On the full-session resize event, re-reads the phase definitions and refreshes the colours
    /// and labels of the phase bands; this runs later on the dispatcher.
    /// </summary>
    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);

        if (appEvent == DesertEvent.TrialManipulationFullSessionChartResize)
        {
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                await UpdatePhasesVisualProperties();
            });
        }
    }

    /// <summary>
    /// In read-only mode, Save and Cancel are hidden, the background becomes transparent and the
    /// duration panel is hidden.
    /// </summary>
    private void ManageEnablingForButtons()
    {
        SaveButton.Visibility = _isEditable ? Visibility.Visible : Visibility.Hidden;
        CancelButton.Visibility = _isEditable ? Visibility.Visible : Visibility.Hidden;

        if (!_isEditable)
        {
            Background = Brushes.Transparent;
            DurationPanel.Visibility = Visibility.Hidden;
        }
    }

    /// <summary>
    /// Replaces the chart control with a new one: series 0 holds heart rate and series 1 holds
    /// SpO2. Each curve point adds exactly one point to each series, so a series index matches the
    /// CurvePoints index, and WriteOxiHrValues and WriteNearestValue depend on that.
    /// </summary>
    private void LoadOximetryChart()
    {
        OximetryChartBorder.Child = null;
        var chartInfoText = _isEditable ? AppResources4.DoubleClickToAddArtifacts : ToolTipResources.OXIMainGraph;
        OximetryChart = new()
        {
            ToolTip = new ToolTip()
            {
                Content = chartInfoText
            }
        };
        ToolTipService.SetShowDuration(OximetryChart, 3000);
        var confChart = new ChartConfiguration
        {
            ChartType = RenraLio.ChartType.OXY_SpO2Bpm,
            BottomLabelVisible = false,
            BottomLineVisible = false
        };
        OximetryChart.Initialize(confChart);
        OximetryChart.AddOxyLine(0, 3);
        OximetryChart.AddOxyLine(1);
        OximetryChart.SetLineColor(0, ValneviaUtilities.ResourcesUtility.GetColorWrapper("OximetryBpmColor"));
        OximetryChart.SetLineColor(1, ValneviaUtilities.ResourcesUtility.GetColorWrapper("OximetrySpo2Color"));

        // The date label starts at the first sample's timestamp and is updated later as the cursor
        // moves.
        if (_trialOxi!.CurvePoints.Any())
        {
            var firstDate = _trialOxi.CurvePoints[0].TimeStamp;
            DateTimeOxyLabel.Text = firstDate.ToTrialFormat();
            
        }

        var firstPointTimeStamp = DateTime.MinValue;
        var lastPointTimeStamp = DateTime.MinValue;
        if (_trialOxi!.CurvePoints.Any())
        {
            firstPointTimeStamp = _trialOxi.CurvePoints[0].TimeStamp;
            lastPointTimeStamp = _trialOxi.CurvePoints[^1].TimeStamp;
        }

        var hrColor = ((SolidColorBrush)ResourcesUtility.TertiaryBrush10!).Color;
        
        // Value band from 90 to 95 with tag 2, so CheckForArtifacts never treats it as an
        // artifact.
        OximetryChart.AddBand(new(2, null), new Tuple<bool, bool>(false, false), 90, 95, hrColor, hrColor, 2, null, 0);
        var hrValue = 0;
        var spO2Value = 0;

        foreach (var p in _trialOxi!.CurvePoints)
        {
            // Every curve point is assumed to be a CurvePointOxi. A failed cast leaves point null,
            // and point! then throws in the else branch.
            var point = p as CurvePointOxi;
            var bpmColor = ValneviaUtilities.ResourcesUtility.GetColorWrapper("OximetryBpmColor")!.MediaColor;
            var spo2Color = ValneviaUtilities.ResourcesUtility.GetColorWrapper("OximetrySpo2Color")!.MediaColor;
            // A value of 0 or less is drawn as a transparent point at the last valid value, which
            // is 0 before any valid sample. For heart rates 70, 0, 72, the series receives
            // coloured 70, transparent 70 and coloured 72.
            if (point?.HeartRate > 0)
            {
                OximetryChart.AddColoredPoint(0, point.TimeStamp, point.HeartRate, bpmColor);
                hrValue = point.HeartRate;
            }
            else
            {
                OximetryChart.AddTransparentPoint(0, point!.TimeStamp, hrValue);
            }

            if (point.SpO2 > 0)
            {
                OximetryChart.AddColoredPoint(1, point.TimeStamp, point.SpO2, spo2Color);
                spO2Value = point.SpO2;
            }
            else
            {
                OximetryChart.AddTransparentPoint(1, point.TimeStamp, spO2Value);
            }
        }

        foreach (var artifact in _trialOxi.Artifacts)
        {
            // X values on every chart are OLE Automation dates, so the artifact times are
            // converted the same way.
            var from = artifact.StartTime.ToOADate();
            var to = artifact.EndTime.ToOADate();
            var tag = new Tuple<int, object?>(ArtifactTag, null);
            OximetryChart.AddBand(tag, new(false, false), from, to, _artifactColor, _artifactColor, 1, artifact.Description, 50);
        }

        // Duration drives the zoom button limits and the scroll bar arithmetic. A trial without
        // points keeps both timestamps at MinValue, so the duration is zero.
        _sessionDuration = lastPointTimeStamp - firstPointTimeStamp;
        TimeTextRun.Text = _sessionDuration.ToString("hh\\:mm\\:ss");

        OximetryChart.SetOxyCursor();
        OximetryChart.Click += HrSpO2ChartClick;
        OximetryChart.SeriesClick += SeriesClick;
        OximetryChart.ChartMouseMove += OximetryChartMouseMove;
        OximetryChart.ChartRightClick += OximetryChartRightClick;
        if (_isEditable)
        {
            OximetryChart.SetClick();
        }
        else
        {
            OximetryChart.SetRightClick();
        }

        OximetryChart.ShowInfo(false);
        OximetryChart.SetOxyCursor();
        if (_isEditable)
        {
            // Only editable charts let artifact bands be resized, with a "delete" option.
            OximetryChart.SetBandArtefactsResizable("delete");
        }

        // The oxygen chart has not been rebuilt at this point. The SetChartsZoom at the end of
        // LoadCharts is what aligns all three charts.
        EnableZoomButtons(_sessionDuration);
        FullZoomButton.IsSelected = true;
        SetNoZoom();
        SetMouseToolFree();
        // Kept hidden until LoadCharts has built every chart; it is then shown.
        OximetryChart.Visibility = Visibility.Hidden;
        OximetryChartBorder.Child = OximetryChart;
    }

    /// <summary>
    /// Builds the oxygen chart with one Gantt series per O2 step. The series is keyed by the step
    /// Id and holds the step object as its related object, which CheckForO2Steps reads back when
    /// saving.
    /// </summary>
    private void LoadOxygenChart()
    {
        OxygenStepChartBorder.Child = null;
        O2StepChart = new TeeChartUserControl();

        var confChartOxy = new ChartConfiguration
        {
            ChartType = RenraLio.ChartType.OXY_Oxygen,
            RightLineVisible = false,
            LeftLineVisible = false,
            BottomLabelVisible = true,
            BottomLineVisible = false
        };
        O2StepChart.Initialize(confChartOxy);
        if (_isEditable)
        {
            O2StepChart.SetGanttResizable(AppResources.Delete);
        }

        var blackColor = ((SolidColorBrush)ResourcesUtility.BlackBrush!).Color;
        var firstPointTimeStamp = _trialOxi!.CurvePoints[0].TimeStamp.ToOADate();
        var lastPointTimeStamp = _trialOxi.CurvePoints[^1].TimeStamp.ToOADate();
        // Background band with tag 15 that spans the whole session from the first to the last
        // curve point.
        O2StepChart.AddBand(new(15, null), new(false, false), firstPointTimeStamp, lastPointTimeStamp, blackColor, blackColor, 1, null, 100);

        foreach (var originalO2Step in _trialOxi.O2Steps)
        {
            var o2TextToShow = GetO2StepDescription(originalO2Step.OxygenPhaseType, originalO2Step.Amount);

            O2StepChart.AddCustomGantt(originalO2Step.Id, 2, false, false, 
                _o2StepColor, 
                originalO2Step);
            
            O2StepChart.AddGanttPoint(originalO2Step.Id, 
                DateTime.FromOADate(originalO2Step.StartTime.ToOADate()),
                DateTime.FromOADate(originalO2Step.EndTime.ToOADate()),
                0d, o2TextToShow, _o2YBandOffset, _o2StepColor);
        }

        // With no O2 steps, a transparent placeholder Gantt with id -1 is added. It is one
        // microsecond long and starts at the first sample.
        if (_trialOxi.O2Steps.Count == 0)
        {
            var o2TextToShow = string.Empty;
            var startDateTime = DateTime.FromOADate(firstPointTimeStamp);
            var endDateTime = DateTime.FromOADate(firstPointTimeStamp).AddMicroseconds(1);

            O2StepChart.AddCustomGantt(-1, 2, false, false, _transparentColor, null);
            O2StepChart.AddGanttPoint(-1, startDateTime, endDateTime, 0d, 
                o2TextToShow, _o2YBandOffset, _transparentColor);
        }

        O2StepChart.ChartMouseMove += OxygenStepsChartMouseMove;
        if (_isEditable)
        {
            O2StepChart.ChartDoubleClick += O2StepsChartDoubleClick;
        }

        O2StepChart.SetOxyCursor();
        // The x range is pinned to the session span, matching the phase chart.
        O2StepChart.SetAxisMinMax(ChartAxis.AXIS_X, _trialOxi.CurvePoints[0].TimeStamp.ToOADate(),
            _trialOxi.CurvePoints[^1].TimeStamp.ToOADate());
        O2StepChart.HideCursor();

        OxygenStepChartBorder.Child = O2StepChart;
    }

    /// <summary>
    /// Builds the phase Gantt chart. Each phase gets its own series index from _seriesCounter,
    /// holds its OxiPhase as the related object, and uses that phase's hex colour.
    /// </summary>
    private void LoadPhaseChart()
    {
        PhasesChartBorder.Child = null;
        PhasesChart = new TeeChartUserControl();

        var confChart = new ChartConfiguration
        {
            ChartType = RenraLio.ChartType.OXY_Oxygen,
            BottomLabelVisible = false,
            TopLineVisible = false,
            RightLineVisible = false,
            LeftLineVisible = false,
            BottomLineVisible = false
        };
        PhasesChart.Initialize(confChart);

        PhasesChart.SetAxisMinMax(ChartAxis.AXIS_X, _trialOxi!.CurvePoints[0].TimeStamp.ToOADate(),
            _trialOxi.CurvePoints[^1].TimeStamp.ToOADate());
        PhasesChart.SetDynamicAxis(false, true);

        var blackColor = ((SolidColorBrush)ResourcesUtility.BlackBrush!).Color;
        var firstPointTimeStamp = _trialOxi.CurvePoints[0].TimeStamp.ToOADate();
        var lastPointTimeStamp = _trialOxi.CurvePoints[^1].TimeStamp.ToOADate();
        
        // Only the editable chart gets the full-span background band with tag 15.
        if (_isEditable)
        {
            PhasesChart.AddBand(new(15, null), new(false, false), firstPointTimeStamp,
                lastPointTimeStamp, blackColor, blackColor, 1, null, 100);
        }

        foreach (var phase in _trialOxi.Phases)
        {
            
            // Phases of type FakeUsedToUpgradePurpose are never drawn, so they are also absent
            // from what CheckForPhases saves.
            if (phase.OxiPhase.PhaseType != PhaseType.FakeUsedToUpgradePurpose)
            {
                var description = phase.OxiPhase.Description;
                var hexToRgbColor = ColorsUtility.HexToRgbColor(phase.OxiPhase.Color);
                PhasesChart.AddCustomGantt(_seriesCounter, 2, false, false, 
                    hexToRgbColor, phase.OxiPhase );
                var showLeftArrow = true;
                var showRightArrow = true;
                // Sleep bands have no left arrow and Awake bands have no right arrow; every other
                // phase shows both arrows.
                if (phase.OxiPhase.PhaseType == PhaseType.Sleep)
                {
                    showLeftArrow = false;
                }

                if (phase.OxiPhase.PhaseType == PhaseType.Awake)
                {
                    showRightArrow = false;
                }

                PhasesChart.AddGanttPoint(_seriesCounter, DateTime.FromOADate(phase.StartTime.ToOADate()),
                    DateTime.FromOADate(phase.EndTime.ToOADate()),
                    0d, description, _phaseYBandOffset, hexToRgbColor, showLeftArrow, showRightArrow);
                _seriesCounter++;
            }
        }

        // An editable chart with no phases gets a transparent one-microsecond placeholder. With
        // the counter at 0, both the series and the point use index -1.
        if (_trialOxi.Phases.Count == 0 && _isEditable)
        {
            var startDateTime = DateTime.FromOADate(firstPointTimeStamp);
            var endDateTime = DateTime.FromOADate(firstPointTimeStamp).AddMicroseconds(1);

            PhasesChart.AddCustomGantt(-1, 2, false, false, _transparentColor, null);
            PhasesChart.AddGanttPoint(_seriesCounter - 1, startDateTime, endDateTime, 0d, 
                string.Empty, _phaseYBandOffset, _transparentColor, false, false );
        }

        PhasesChart.ChartMouseMove += PhasesChartMouseMove;
        if (_isEditable)
        {
            PhasesChart.ChartDoubleClick += PhasesChartDoubleClick;
        }

        PhasesChart.SetOxyCursor();

        // Resize arrows are turned off for the 6MWT subtype.
        bool showArrows = _trialOxi.TrialSubType != TrialSubTypeCode.Oxi6MWT;
        if (_isEditable)
        {
            PhasesChart.SetGanttResizable(AppResources.Delete, showArrows, showArrows);
        }

        PhasesChart.HideCursor();
        PhasesChartBorder.Child = PhasesChart;
        PhasesChart.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// Matches each drawn phase to the stored phase with the same Id. Only when the colour or
    /// description differs does it recolour the series, set transparency 40, store the new phase as
    /// the tag and update the band text. Unknown Ids, invalid hex colours and missing series are
    /// skipped, and any exception is logged rather than thrown.
    /// </summary>
    public async Task UpdatePhasesVisualProperties()
    {
        try
        {
            var currentVisualPhases = PhasesChart.GetGanttBandsWithRelatedObject()
                .Select(s => new { Start = s.Item2.Item1, End = s.Item2.Item2, OxiPhaseObj = s.Item3 as OxiPhase, SeriesIndex = s.Item1 })
                .Where(p => p.OxiPhaseObj != null)
                .ToList();

            var dbPhases = await DrataRaDependencyInjector.Instance.Resolve<IOxiPhasesService>().GetAllAsync();

            foreach (var visualPhase in currentVisualPhases)
            {
                var dbPhase = dbPhases.FirstOrDefault(p => p.Id == visualPhase.OxiPhaseObj!.Id);
                if (dbPhase != null)
                {
                    if (visualPhase.OxiPhaseObj!.Color != dbPhase.Color ||
                        visualPhase.OxiPhaseObj.Description != dbPhase.Description)
                    {
                        var newColor = ColorsUtility.HexToRgbColor(dbPhase.Color);
                        if (newColor.HasValue && PhasesChart.Series.ContainsKey(visualPhase.SeriesIndex))
                        {
                            if (PhasesChart.Series[visualPhase.SeriesIndex] is Gantt ganttSeries)
                            {
                                ganttSeries.Color = newColor.Value;
                                ganttSeries.Transparency = 40;
                                ((Gantt)ganttSeries).Tag = dbPhase;
                                PhasesChart.UpdateBandColorAndText(
                                    visualPhase.SeriesIndex,
                                    dbPhase.Description,
                                    newColor.Value,
                                    40);
                            }
                        }
                    }
                }
            }

            ValneviaLogger.WriteDebugLog("Phases visual properties updated successfully");
        }
        catch (Exception ex)
        {
            ValneviaLogger.WriteErrorLog($"Error updating phases visual properties: {ex.Message}");
        }
    }

    /// <summary>
    /// Shows a blur overlay while the modal add-oxygen dialog is open; ShowDialog blocks until the
    /// dialog closes, and the overlay is then hidden.
    /// </summary>
    private void O2StepsChartDoubleClick(object sender, MouseEventArgs e)
    {
        BlurBorder.Visibility = Visibility.Visible;
        OxiAddOxygen addOxygenWindow = new OxiAddOxygen
        {
            Owner = MainWindow.Instance,
        };
        addOxygenWindow.OnSave += OnAcceptO2Step;
        addOxygenWindow.ShowDialog();
        BlurBorder.Visibility = Visibility.Hidden;
    }

    /// <summary>
    /// The new step carries only its amount and type. Its start and end come from the band placed
    /// at the mouse position and are read back in CheckForO2Steps.
    /// </summary>
    private void OnAcceptO2Step(object? sender, AddOxygenStepResult result)
    {
        var description = GetO2StepDescription(result.PhaseType, result.Amount);

        var newO2Step = new TrialOxiO2Step()
        {
            Amount = result.Amount,
            OxygenPhaseType = result.PhaseType
        };
        O2StepChart.AddGanttFromMouseByTag(description, 0, _o2StepColor, _o2YBandOffset,
            newO2Step);
    }

    /// <summary>
    /// Continuous flow is shown with one decimal, so 2.5 gives "2.5 L/min" and 3 gives "3.0 L/min".
    /// Any other type is rounded to a whole number followed by the bolus text, so 2.6 gives "3".
    /// Number formatting follows the current culture.
    /// </summary>
    private static string GetO2StepDescription(OxygenPhaseType phaseType, double amount)
    {
        var textToShow = phaseType == OxygenPhaseType.Continuos
            ? amount.ToString("F1") + " L/min"
            : amount.ToString("0") + " " + AppResources2.Bolus;
        return textToShow;
    }

    /// <summary>
    /// Dims the control while the modal phase dialog is open.
    /// </summary>
    private void PhasesChartDoubleClick(object sender, MouseEventArgs e)
    {
        Opacity = .5;
        AddColoredPhase addOxygenWindow = new AddColoredPhase
        {
            Owner = MainWindow.Instance,
        };
        addOxygenWindow.OnSave += OnAcceptNewPhase;
        addOxygenWindow.ShowDialog();
        Opacity = 1;
    }

    /// <summary>
    /// A phase whose hex colour cannot be converted is not added. Otherwise it takes the current
    /// _seriesCounter as its series index, and the counter then advances.
    /// </summary>
    private void OnAcceptNewPhase(object? sender, OxiPhase phase)
    {
        var result = ColorsUtility.HexToRgbColor(phase.Color);
        if (result.HasValue)
        {
            PhasesChart.AddGanttFromMouseByTag(phase.Description, _seriesCounter++, result.Value, _phaseYBandOffset,
                phase);
        }
    }

    // Each of the three charts moves the oximetry cursor to the instant under the pointer.
    private void OximetryChartMouseMove(object sender, MouseEventArgs e) =>
        SetOximetryChartCursorValue(OximetryChart.CalcXValueFromMouse(e.GetPosition(OximetryChart).X));

    private void OxygenStepsChartMouseMove(object sender, MouseEventArgs e) =>
        SetOximetryChartCursorValue(O2StepChart.CalcXValueFromMouse(e.GetPosition(O2StepChart).X));

    private void PhasesChartMouseMove(object sender, MouseEventArgs e) =>
        SetOximetryChartCursorValue(PhasesChart.CalcXValueFromMouse(e.GetPosition(PhasesChart).X));

    /// <summary>
    /// Public so a host can drive the cursor; it also refreshes the value and date readouts for
    /// that x value.
    /// </summary>
    public void SetOximetryChartCursorValue(double offset)
    {
        OximetryChart.SetOxyCursorValue(offset);
        WriteNearestValue(offset);
    }

    public double CalculateXValueFromMouse(double x)
    {
        return OximetryChart.CalcXValueFromMouse(x);
    }

    private void SeriesClick(object sender, Series s, int valueIndex, MouseEventArgs e)
    {
        WriteOxiHrValues(valueIndex);
    }

    /// <summary>
    /// Shows the stored values of the clicked point. This relies on series 0 having one point per
    /// curve point. A negative index or one past the data shows "--".
    /// </summary>
    private void WriteOxiHrValues(int index)
    {
        if (index < 0)
        {
            BpmTextRun.LabelText = "--";
            Spo2TextRun.LabelText = "--";
            return;
        }

        //Find in the first serie the oxy point
        var points = _trialOxi!.CurvePoints;
        if (points.Count > index)
        {
            var serie = points[index] as CurvePointOxi;
            var offset = OximetryChart.Series[0].XValues[index];
            OximetryChart.SetOxyCursorValue(offset);
            BpmTextRun.LabelText = serie!.HeartRate.ToString();
            Spo2TextRun.LabelText = serie.SpO2.ToString();
        }
        else
        {
            BpmTextRun.LabelText = "--";
            Spo2TextRun.LabelText = "--";
        }
    }


    /// <summary>
    /// Scans series 0 from the start and keeps the last point whose x is at or before the offset.
    /// At the first later point, it writes that point's values and date. An offset before the first
    /// point shows 0, 0 and the first timestamp. If every point lies at or before the offset, the
    /// loop ends without changing the labels.
    /// </summary>
    private void WriteNearestValue(double offset)
    {
        //Find in the first serie the oxy point
        var points = _trialOxi!.CurvePoints;
        if (points.Count == 0)
        {
            return;
        }

        int hrValue = 0;
        int spo2Value = 0;
        var refreshDate = points[0].TimeStamp;
        for (var i = 0; i <= OximetryChart.Series[0].Count - 1; i++)
        {
            if (OximetryChart.Series[0].XValues[i] <= offset && i < points.Count)
            {
                var serie = points[i] as CurvePointOxi;
                hrValue = serie!.HeartRate;
                spo2Value = serie.SpO2;
                refreshDate = serie.TimeStamp;
            }
            else
            {
                BpmTextRun.LabelText = hrValue.ToString();
                Spo2TextRun.LabelText = spo2Value.ToString();
                DateTimeOxyLabel.Text = refreshDate.ToTrialFormat();
                return;
            }
        }
    }

    private void Zoom1Button_MouseDown(object sender, MouseButtonEventArgs? e)
    {
        Zoom1Minute();
    }

    private void Zoom5Button_MouseDown(object sender, MouseButtonEventArgs e)
    {
        Zoom5Minutes();
    }

    private void Zoom60Button_MouseDown_1(object sender, MouseButtonEventArgs e)
    {
        Zoom60Minutes();
    }

    private void FullZoomButton_MouseDown(object sender, MouseButtonEventArgs e)
    {
        SetNoZoom();
    }

    /// <summary>
    /// Each click toggles between a fixed and a free cursor. A session that rounds to zero whole
    /// seconds is ignored. A fixed cursor stores a curve-point index that SetChartsZoom uses to
    /// keep the scroll bar at that spot.
    /// </summary>
    private void HrSpO2ChartClick(object sender, RoutedEventArgs e)
    {
        if ((int)Math.Round(_sessionDuration.TotalSeconds, 2) == 0)
            return;
        _mouseToolFixed = !_mouseToolFixed;
        if (_mouseToolFixed)
        {
            _mouseToolPosition = GetNearestValue(OximetryChart.GetCursorValue());
        }
        else
        {
            _mouseToolPosition = -1;
        }
    }

    /// <summary>
    /// Returns the index after the first point whose x is at or after the offset, limited to the
    /// last index. With x values 10, 20 and 30 and three points, an offset of 15 returns 2, and an
    /// offset of 25 also returns 2.
    /// </summary>
    private int GetNearestValue(double offset)
    {
        if (OximetryChart.Series.Count == 0)
            return 0;

        var points = _trialOxi!.CurvePoints;
        if (points.Count == 0)
            return 0;

        for (int i = 0; i <= OximetryChart.Series[0].Count; i++)
        {
            if (OximetryChart.Series[0].XValues[i] >= offset && i < points.Count)
            {
                if (i < points.Count - 1)
                    return i + 1;
                else
                    return i;
            }
        }

        return 0;
    }


    /// <summary>
    /// A zoom is skipped when its button is disabled because the session is too short. IsSelected
    /// is set after SetChartsZoom because that call clears every selection.
    /// </summary>
    private void Zoom60Minutes()
    {
        if (!Zoom60Button.IsEnabled) return;
        SetChartsZoom(ZoomType.Minutes60);
        Zoom60Button.IsSelected = true;
    }

    private void Zoom5Minutes()
    {
        if (!Zoom5Button.IsEnabled) return;
        SetChartsZoom(ZoomType.Minutes5);
        Zoom5Button.IsSelected = true;
    }

    private void Zoom1Minute()
    {
        if (!Zoom1Button.IsEnabled) return;
        SetChartsZoom(ZoomType.Minutes1);
        Zoom1Button.IsSelected = true;
    }


    /// <summary>
    /// The oximetry chart applies the zoom and returns the visible dates, and the other charts
    /// slide to match. The scroll bar is then rebuilt, and a fixed cursor position moves the scroll
    /// bar to that point. The cursor is always released at the end.
    /// </summary>
    private void SetChartsZoom(ZoomType zoomType)
    {
        _zoomMin = zoomType;
        var zoomValues = OximetryChart?.SetZoomAndGetIntervalDates((int)_zoomMin, (int)_trialOxi!.TimeStep_sec);
        if (zoomValues != null)
        {
            O2StepChart?.SlideByDate(zoomValues.Value.FirstDate, zoomValues.Value.LastDate);
            PhasesChart?.SlideByDate(zoomValues.Value.FirstDate, zoomValues.Value.LastDate);
            OnChangeZoomAndSlide?.Invoke(this, (zoomValues.Value.FirstDate, zoomValues.Value.LastDate));
        }
        SetScrollBar();

        SetAllZoomButtonsDisabled();
        if (_mouseToolPosition > 0)
        {
            RecalculateTheScrollBarPosition(_zoomMin);
        }

        SetMouseToolFree();
    }

    /// <summary>
    /// The maximum is the duration in minutes divided by the zoom ordinal, minus 1. A 30-minute
    /// session at Minutes5 (ordinal 2) gives 14. When the maximum is 0 or less, the scroll bar is
    /// hidden.
    /// </summary>
    private void SetScrollBar()
    {
        var zoomValue = (int)_zoomMin;
        double maxValue = _sessionDuration.TotalMinutes / zoomValue - 1;
        ChartScrollBar.Minimum = 0;
        RecalculateTheScrollBarPosition(_zoomMin);
        ChartScrollBar.Maximum = maxValue;
        ChartScrollBar.Visibility = ChartScrollBar.Maximum > 0 ? Visibility.Visible : Visibility.Hidden;
    }

    /// <summary>
    /// A fixed cursor position becomes the offset. If the offset is 0, the scroll bar is left
    /// alone; a free cursor resets the offset to 0 and moves the scroll bar to 0. The conversion
    /// mirrors SlideChart: 1800 points over 30 minutes at Minutes5 give a factor of 1800*2/30 =
    /// 120, so an offset of 600 puts the scroll bar at 5.
    /// </summary>
    private void RecalculateTheScrollBarPosition(ZoomType zoomType)
    {
        if (_mouseToolPosition > 0)
        {
            _actualOffset = _mouseToolPosition;
        }

        if ((int)_actualOffset == 0)
            return;

        if ((int)_mouseToolPosition == -1)
        {
            _actualOffset = 0;
        }

        var value = (int)zoomType;
        double secFactor = _trialOxi!.CurvePoints.Count * value / _sessionDuration.TotalMinutes;
        double scrollValue = _actualOffset / secFactor;
        ChartScrollBar.Value = scrollValue;
    }

    /// <summary>
    /// Frees the cursor. SetChartsZoom and SetNoZoom both end with this call, so a fixed cursor
    /// lasts only until the next zoom.
    /// </summary>
    private void SetMouseToolFree()
    {
        _mouseToolFixed = false;
        _mouseToolPosition = -1;
    }

    private void SetAllZoomButtonsDisabled()
    {
        Zoom1Button.IsSelected = false;
        Zoom5Button.IsSelected = false;
        Zoom60Button.IsSelected = false;
        FullZoomButton.IsSelected = false;
    }

    /// <summary>
    /// A 30-minute session enables the 1- and 5-minute zooms but not 60. The full-zoom button
    /// follows the 1-minute rule, so sessions of one minute or less cannot use any zoom button.
    /// </summary>
    private void EnableZoomButtons(TimeSpan duration)
    {
        Zoom1Button.IsEnabled = duration.TotalMinutes > 1;
        Zoom5Button.IsEnabled = duration.TotalMinutes > 5;
        Zoom60Button.IsEnabled = duration.TotalMinutes > 60;
        FullZoomButton.IsEnabled = Zoom1Button.IsEnabled;
    }

    /// <summary>
    /// Resets the scroll bar and selects full zoom. With isFirstView true, only the local controls
    /// are reset; the charts are not re-zoomed and no range is raised.
    /// </summary>
    private void SetNoZoom(bool isFirstView = false)
    {
        _zoomMin = ZoomType.NoZoom;

        ChartScrollBar.Maximum = 0;
        ChartScrollBar.Value = 0;
        
        if(!isFirstView){
            var zoomValues = OximetryChart?.SetZoomAndGetIntervalDates((int)_zoomMin, (int)_trialOxi!.TimeStep_sec);
            if (zoomValues != null)
            {
                O2StepChart?.SlideByDate(zoomValues.Value.FirstDate, zoomValues.Value.LastDate);
                PhasesChart?.SlideByDate(zoomValues.Value.FirstDate, zoomValues.Value.LastDate);
                OnChangeZoomAndSlide?.Invoke(this, (zoomValues.Value.FirstDate, zoomValues.Value.LastDate));
            }
        }
        
        ChartScrollBar.Visibility = Visibility.Hidden;
        SetAllZoomButtonsDisabled();
        FullZoomButton.IsSelected = true;
        OximetryChart?.SetOxyCursor();
        SetMouseToolFree();
    }

    /// <summary>
    /// Fires for user scrolling and also when code sets Value, for example in
    /// RecalculateTheScrollBarPosition.
    /// </summary>
    private void ChartScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        SlideChart();
    }

    /// <summary>
    /// Turns the scroll position into a curve-point offset: a value of 5 with a factor of 120 gives
    /// 600, which is truncated to an int. When the oximetry chart returns no range, the other two
    /// charts return to offset 0.
    /// </summary>
    private void SlideChart()
    {
        var value = (int)_zoomMin;
        var secFactor = _trialOxi!.CurvePoints.Count * value / _sessionDuration.TotalMinutes;
        _actualOffset = secFactor * ChartScrollBar.Value;
        var zoomValues = OximetryChart.SlideByOffset((int)_actualOffset);
        if (zoomValues != null)
        {
            O2StepChart.SlideByDate(zoomValues.Value.FirstDate, zoomValues.Value.LastDate);
            PhasesChart.SlideByDate(zoomValues.Value.FirstDate, zoomValues.Value.LastDate);
            OnChangeZoomAndSlide?.Invoke(this, (zoomValues.Value.FirstDate, zoomValues.Value.LastDate));
        }
        else
        {
            O2StepChart.SlideByOffset(0);
            PhasesChart.SlideByOffset(0);
        }
    }

    /// <summary>
    /// The steps run in order (artifacts, phases, O2 steps, then the database save), and each step
    /// runs only if the previous one succeeded. Each check clears its collection on the trial and
    /// rebuilds it from the chart. A failed check stops the sequence without a message box; only a
    /// failed database save shows an error.
    /// </summary>
    private void SaveButton_OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        Application.Current.Dispatcher.BeginInvoke(async () =>
        {
            var result = CheckForArtifacts();
            if (result)
            {
                result = await CheckForPhases();
            }

            if (result)
            {
                result = CheckForO2Steps();
            }

            
            if (result)
            {
                result = await SaveOximetrySession();
                if (result)
                {
                    PopupUtility.ClosePopup(false);
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SaveError + ": " +_savingErrorMessage);
                }

                // Passes the session id so listeners can react to the save.
                var notificationInfo = new TrialManipulationArgs() { SessionId = _trialOxi!.SessionId!.Value };
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TrialManipulationSaveOximetrySessionPerformed, notificationInfo);
            }
        });
    }

    /// <summary>
    /// The trial returned by the unit of work replaces _trialOxi; a null result counts as failure
    /// and sets the error text.
    /// </summary>
    private async Task<bool> SaveOximetrySession()
    {
        using var oximetryUow = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>();
        _trialOxi = await oximetryUow.SubstitutePhasesArtifactsAndO2StepsInOxyTrialByIdAsync(_trialOxi);
        if (_trialOxi != null)
        {
            return true;
        }
        else
        {
            _savingErrorMessage = "Error saving in db";
            return false;
        }
    }

    /// <summary>
    /// Rebuilds the O2 steps from the Gantt bands. Bands whose related object is the int -1 are
    /// skipped. Type and amount come from the TrialOxiO2Step stored on the band, and times come
    /// from the band edges. A cast or null failure is caught and reported through
    /// _savingErrorMessage.
    /// </summary>
    private bool CheckForO2Steps()
    {
        try
        {
            _trialOxi!.O2Steps.Clear();
            foreach (var band in O2StepChart.GetGanttBandsWithRelatedObject()
                         .Select(s => new { Start = s.Item2.Item1, End = s.Item2.Item2, Obj = s.Item3 }))
            {
                if (band.Obj is int obj && obj == -1)
                {
                    continue;
                }

                var o2Step = (TrialOxiO2Step) band.Obj;

                var trialStep = new TrialOxiO2Step()
                {
                   StartTime = DateTime.FromOADate(band.Start),
                   EndTime = DateTime.FromOADate(band.End)
                   ,OxygenPhaseType = o2Step.OxygenPhaseType,
                   Amount = o2Step.Amount
                };
                _trialOxi.O2Steps.Add(trialStep);
            }

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            _savingErrorMessage = ex.Message;
            return false;
        }
    }

    /// <summary>
    /// Only bands tagged ArtifactTag become artifacts, each with start and end times taken from the
    /// band edges in OLE Automation dates.
    /// </summary>
    private bool CheckForArtifacts()
    {
        try
        {
            _trialOxi!.Artifacts.Clear();
            foreach (var band in OximetryChart.GetBands())
            {
                if (band.Item1.Item1 == ArtifactTag)
                {
                    var trialOxiArtifact = new TrialOxiArtifact()
                    {
                        StartTime = DateTime.FromOADate(band.Item2),
                        EndTime = DateTime.FromOADate(band.Item3),
                    };
                    _trialOxi.Artifacts.Add(trialOxiArtifact);
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            _savingErrorMessage = ex.Message;
            return false;
        }
    }


    /// <summary>
    /// Rebuilds the phases from the Gantt bands and keeps only each band's OxiPhase Id and its
    /// edges. A band without an OxiPhase is logged and returns false, leaving _savingErrorMessage
    /// unchanged.
    /// </summary>
    private async Task<bool> CheckForPhases()
    {
        try
        {
            _trialOxi!.Phases.Clear();
            foreach (var band in PhasesChart.GetGanttBandsWithRelatedObject()
                         .Select(s => new { Start = s.Item2.Item1, End = s.Item2.Item2, Obj = s.Item3 }))
            {
                if (band.Obj is int obj && obj == -1)
                {
                    continue;
                }

                var phase = band.Obj as OxiPhase;
                if (phase is null)
                {
                    ValneviaLogger.WriteErrorLog("Oximetry saving method: OxiPhase object not found in series tag.");
                    return false;
                }

                var trialPhase = new TrialOxiPhase()
                {
                    StartTime = DateTime.FromOADate(band.Start),
                    EndTime = DateTime.FromOADate(band.End),
                    OxiPhaseId = phase.Id
                };
                _trialOxi.Phases.Add(trialPhase);
            }

            return true;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            _savingErrorMessage = ex.Message;
            return false;
        }
    }

    private void CancelButton_OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        PopupUtility.ClosePopup(false);
    }

    /// <summary>
    /// Builds a new one-item context menu on each right-click and dims the control until the menu
    /// closes.
    /// </summary>
    private void OximetryChartRightClick(object sender, MouseEventArgs e)
    {
        if (_trialOxi == null)
            return;

        Opacity = .5;
        ContextMenu cm = new ContextMenu();

        var downloadChartItem = new MenuItem
        {
            Header = _downloadResources
        };
        downloadChartItem.Click += DownloadChartImage_Click;
        cm.Items.Add(downloadChartItem);

        cm.Closed += (s, args) =>
        {
            Opacity = 1;
        };

        OximetryChart.ContextMenu = cm;
        OximetryChart.ContextMenu.IsOpen = true;
    }

    /// <summary>
    /// Closes the menu first so it is not open during capture. The file name defaults to the
    /// session date, and any capture error is shown to the user. Opacity is restored whatever the
    /// outcome.
    /// </summary>
    private void DownloadChartImage_Click(object sender, RoutedEventArgs e)
    {
        OximetryChart.ContextMenu.IsOpen = false;
        OximetryChart.ContextMenu = null;
        try
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog
            {
                Title = AppResources4.OximetryDownloadChartImage,
                Filter = "PNG Files (*.png)|*.png",
                DefaultExt = "png",
                FileName = "Oxi_Chart_" + _trialOxi!.Session.DateAndTime.ToSafeFileNameFormat()
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                CaptureChartOxiUIElementAndSaveV2(saveFileDialog.FileName);
                ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.OximetryChartImageSaved + " : " + saveFileDialog.FileName);
            }
        }
        catch (Exception ex)
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.ErrorDuringImageSaving + " : " + ex.Message);
        }
        finally
        {
            Opacity = 1;
        }
    }

    /// <summary>
    /// The empty Invoke at Render priority processes pending dispatcher work at that priority and
    /// above. After the pauses and layout update, the element is drawn at 96 DPI, so its pixel size
    /// equals its layout size. FileMode.Create replaces an existing file, and errors are rethrown
    /// to the caller wrapped with the same message.
    /// </summary>
    private void CaptureChartOxiUIElementAndSaveV2(string filePath)
    {
        try
        {
            FullOxiChart.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);
            System.Threading.Thread.Sleep(100);
            FullOxiChart.UpdateLayout();
            FullOxiChart.InvalidateVisual();
            System.Threading.Thread.Sleep(100);

            double width = FullOxiChart.ActualWidth;
            double height = FullOxiChart.ActualHeight;

            var renderBitmap = new RenderTargetBitmap(
                (int)width,
                (int)height,
                96,
                96,
                PixelFormats.Pbgra32);

            renderBitmap.Render(FullOxiChart);
            renderBitmap.Freeze();

            var pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(renderBitmap));

            using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                pngEncoder.Save(fileStream);
            }
        }
        catch (Exception ex)
        {
            throw new Exception(ex.Message, ex);
        }
    }
}
