/*
 * Wraps a TeeChart WPF chart as a WPF user control behind IChart. Initialize picks axis ranges and
 * styles for each ChartType; callers then add line, area, bar, bubble and Gantt series keyed by an
 * integer tag, feed them points, and lay ColorBand tools over them whose Tag pairs a running
 * entity number with the caller's tag. The zoom and slide methods move the bottom axis window over
 * the samples of the series under key 0, sharing _min, _max and _sliderValue as sample offsets.
 * Mouse modes switched on by the Set…Resizable methods let the user drag band edges or move and
 * resize Gantt bars, following hover, background click, move and mouse-up through the drag fields.
 * They report finished resizes through OnResizeBand or OnResizeArtefacts, while BandText keeps
 * band captions in a separate overlay panel.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Steema.TeeChart.WPF;
using Steema.TeeChart.WPF.Drawing;
using Steema.TeeChart.WPF.Styles;
using Steema.TeeChart.WPF.Tools;
using RenraLio.Interfaces;
using RenraLio.Models.TeeChart;
using RenraLio.Services;
using JalbeRo.Services;
using BradeRio;
using ValneviaUtilities.Visual;
using Utils = Steema.TeeChart.WPF.Utils;

namespace RenraLio
{
    public partial class TeeChartUserControl : UserControl, IChart
    {
        #region Variables

        /// <summary>
        /// Default pen width for fast-line series when AddSeries gets no width; OnTrialClicked also
        /// narrows any wider fast line back to this value before widening the chosen trial to 4.5.
        /// </summary>
        private const int SeriesLineWidth = 3;
        /// <summary>
        /// Exposes the inner TeeChart control to callers; it stays null until the Loaded handler in
        /// the constructor assigns it.
        /// </summary>
        public object ChartElement;
        /// <summary>
        /// These are public delegate fields rather than events, so owners assign or combine them
        /// directly; BandClick is attached to every ColorBand created by AddBand or AddTextBand.
        /// </summary>
        public MouseEventHandler BandClick;
        /// <summary>
        /// BandDragStart and BandDragEnd are invoked without a null check from the band line
        /// handlers, so both must be assigned before any band line can be dragged.
        /// </summary>
        public EventHandler BandDragStart;
        public EventHandler BandDragEnd;
        /// <summary>
        /// Raised from OnCursorChange with the snapped point index boxed as the sender and null
        /// event arguments.
        /// </summary>
        public EventHandler CursorChange;
        public MouseEventHandler ChartMouseMove;
        public EventHandler<MouseEventArgs> Click;
        public EventHandler<MouseEventArgs> ChartRightClick;
        public EventHandler<MouseEventArgs> ChartDoubleClick;
        public EventHandler<MouseWheelEventArgs> ChartMouseWheel;
        /// <summary>
        /// Raised on mouse-up after a 6MWT or sleep-phase edge drag, carrying the band tag and the
        /// band's start and end as read back from the chart.
        /// </summary>
        public EventHandler<Tuple<int, Tuple<double, double>>> OnResizeBand;
        /// <summary>
        /// Called from ClickChartSeries after Click, with the clicked series and the index of the
        /// clicked value.
        /// </summary>
        public SeriesEventHandler SeriesClick;
        private ChartType _chartType;
        /// <summary>
        /// Set by Initialize and read by AddPredictedArea, so AddPredictedArea needs Initialize to
        /// have run first.
        /// </summary>
        private ChartConfiguration _chartConfiguration;

        /// <summary>
        /// Master switch for UpdateAxes and UpdateAxesDate; SetDynamicAxis only ever sets it to
        /// true.
        /// </summary>
        private bool _dynamicAxis;
        private bool _dynamicAxesX;
        private bool _dynamicAxesY;
        /// <summary>
        /// When true, hovering a series shows InfoBlock and points the cursor tool at that series.
        /// </summary>
        private bool _showInfo;
        private bool _isDatetime;
        /// <summary>
        /// Maps caller tags to series objects. Many methods index Chart.Series by position with the
        /// same integer, so they rely on each tag equalling its series' position in the chart.
        /// </summary>
        public Dictionary<int, Series> Series = new Dictionary<int, Series>();
        /// <summary>
        /// Bands created through AddBand and AddTextBand; Chart.Tools holds the same objects next
        /// to any cursor tool, and the removal methods take a band out of both.
        /// </summary>
        private readonly List<ColorBand> _bands = new List<ColorBand>();
        /// <summary>
        /// Band captions keyed by entity number, with a null value for bands added without text;
        /// BandText reads this to rebuild the overlay.
        /// </summary>
        private readonly Dictionary<int, TextBlock> _bandsText = new Dictionary<int, TextBlock>();
        
        /// <summary>
        /// Running band id: AddBand and AddTextBand increment it before use, so the first band gets
        /// 1, and numbers are not handed out again after a band is removed.
        /// </summary>
        private int _entity;
        /// <summary>
        /// Current axis windows as last set by this class; Initialize seeds them per chart type and
        /// UpdateAxes shifts them and writes them back to the chart.
        /// </summary>
        private Tuple<double, double> _bottomAxes = new Tuple<double, double>(0, 0);
        private Tuple<double, double> _topAxes = new Tuple<double, double>(0, 0);
        private Tuple<double, double> _leftAxes = new Tuple<double, double>(0, 0);
        private Tuple<double, double> _rightAxes = new Tuple<double, double>(0, 0);
        /// <summary>
        /// _min is the first sample index of the zoom window, _sliderValue the slider offset added
        /// to it, and _max the window length in samples that SetZoomAndGetIntervalDates computes
        /// and SlideByOffset uses to find the end sample.
        /// </summary>
        private int _min;
        private int _max;
        private int _sliderValue;
        /// <summary>
        /// Tag and entity of the band under the last right-click that opened a band menu; the
        /// delete and change-phase menu handlers act on it.
        /// </summary>
        private Tuple<int, int> _bandToBeRemove = new Tuple<int, int>(-1, 0);
        /// <summary>
        /// Date window of the real-time charts; UpdateAxesDate replaces it when a point passes its
        /// end.
        /// </summary>
        private Tuple<DateTime, DateTime> _dateAxes = new Tuple<DateTime, DateTime>(DateTime.Now, DateTime.Now);

        /// <summary>
        /// Chosen by Initialize and copied into the cursor tool when one of the SetCursor methods
        /// runs, so Initialize must come first for the style to take effect.
        /// </summary>
        private CursorToolStyles _cursorStyle = CursorToolStyles.Vertical;
        /// <summary>
        /// SetOxyCursor and SetEsiCursor replace this with a new tool; SetCursor configures and
        /// adds this initial instance instead.
        /// </summary>
        private CursorTool _cursorTool = new CursorTool();

        // Constants
        private const int ArtefactsTag = 1; // BradeRio.Artefacts
        /// <summary>
        /// Tag of desaturation bands, matched by the band clone methods.
        /// </summary>
        private const int DesaturationTag = 0;
        private const int BaselineTag = 14; // BradeRio.Phase
        private const int RecoveryTag = 16; // BradeRio.Phase

        /// <summary>
        /// Oxygen Gantt mouse state: the allow flags mean the hover found an edge (drag) or an
        /// interior point (shift), the begin flags mean a background click armed that action, and
        /// the limits bound where the mouse may move the bar.
        /// </summary>
        private bool _allowDragOxygen;
        private bool _beginDragOxygen;
        private bool _beginShiftOxygen;
        private bool _allowShiftOxygen;
        private int _ganttShiftTag = -1;
        private double _limitDragMinOxygen;
        private double _limitDragMaxOxygen;
        /// <summary>
        /// X value of the last Gantt-mode double-click; addGanttFromMouse centres the new bar on
        /// it.
        /// </summary>
        private double _mouseValue;
        /// <summary>
        /// X value at which the current shift was last applied; SetGanttNewValue moves the bar by
        /// the difference from it and then updates it.
        /// </summary>
        private double _mousePositionShift;
       
        /// <summary>
        /// Gantt tag chosen from the right-click menu, or -1; while it is set, ChartGantt_MouseMove
        /// returns at once so hovering cannot change the drag state.
        /// </summary>
        private int _tagGanttToBeRemove = -1;
        /// <summary>
        /// Tags of Gantt series added through the text overload of AddGanttPoint; the hit tests and
        /// the Gantt mouse handlers look only at these.
        /// </summary>
        List<int> GanttTag = new List<int>();
        /// <summary>
        /// Gantt tag under the hovered edge and which edge it is: Item2.Item1 for the start,
        /// Item2.Item2 for the end.
        /// </summary>
        private Tuple<int, Tuple<bool, bool>> _ganttDrag;

        /// <summary>
        /// Set by any AddTextBand call and never cleared here; from then on BandText places every
        /// band's caption with the custom offsets.
        /// </summary>
        private bool _customTextBand;
        /// <summary>
        /// Shared by the 6MWT, sleep-phase and artefact modes: hover sets _allowDrag when the mouse
        /// is on a draggable edge, and a background click then sets _beginDrag so moves resize the
        /// band until mouse-up.
        /// </summary>
        private bool _allowDrag;
        private bool _beginDrag;
        private int _phaseTag;

        private List<Tuple<int, Tuple<bool, bool>>> _phaseTagValues = new List<Tuple<int, Tuple<bool, bool>>>();
        /// <summary>
        /// 6MWT drag target as band tag plus edge flags (start, end); -1 means none.
        /// </summary>
        private Tuple<int, Tuple<bool, bool>> _phaseDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));

        /// <summary>
        /// Artefact drag target as (tag, entity) plus edge flags (start, end); (0, 0) with both
        /// flags false means none.
        /// </summary>
        private Tuple<Tuple<int, int>, Tuple<bool, bool>> _artefactsDrag =
            new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(0, 0),
                new Tuple<bool, bool>(false, false));

        /// <summary>
        /// Sleep-phase drag target with the same shape and empty value as _artefactsDrag.
        /// </summary>
        private Tuple<Tuple<int, int>, Tuple<bool, bool>> _sleepPhaseDrag =
            new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(0, 0),
                new Tuple<bool, bool>(false, false));

        /// <summary>
        /// X range the dragged edge may move within; set at hover time and checked on each move.
        /// </summary>
        private double _limitDragMin;
        private double _limitDragMax;

        /// <summary>
        /// Menu headers; the Set…Resizable methods replace these defaults with the texts they are
        /// given.
        /// </summary>
        private string _deleteResources = "Delete";

        private string _cancelResources = "Cancel";
        private string _restResources = "Rest";
        private string _exerciseResources = "Exercise";
        private string _awakeResources = "Awake";
        private string _sleepResources = "Sleep";

        /// <summary>
        /// Span for a new phase band computed on double-click and used by whichever add-phase menu
        /// item is clicked next.
        /// </summary>
        private double _newPhaseBandStartAdd;
        private double _newPhaseBandEndAdd;
        /// <summary>
        /// Strings shown for right axis labels 0 to 5, set through SetLabelPositionGraph.
        /// </summary>
        private List<string> labelsAxe;
        /// <summary>
        /// Hit window for the edge searches in scaled units: after X is multiplied by 10000, a
        /// tolerance of 1 means the mouse must lie within 1/10000 of an X unit of the edge, or
        /// 1/1000 when the scale is 1000.
        /// </summary>
        private const int tolerance = 1;


        // Offsets for band text
        private int offsetBandTextY = -65;

        /// <summary>
        /// Raised after an artefact edge drag ends; unlike OnResizeBand, its first value is the
        /// band's entity number, not its tag.
        /// </summary>
        public EventHandler<Tuple<int, Tuple<double, double>>> OnResizeArtefacts;
        #endregion
        public TeeChartUserControl()
        {
            InitializeComponent();
            // The inner chart is exposed and its header hidden only once the visual tree has
            // loaded.
            Loaded += (_, _) =>
            {
                ChartElement = Chart;
                Chart.Chart.Header.Visible = false;
            };

            // Only a visible control listens for trial clicks; hiding it unsubscribes, so hidden
            // charts leave their line widths alone.
            IsVisibleChanged += (_, e) =>
            {
                if ((bool)e.NewValue)
                {
                    ChartNotificationCenter.SubscribeOnTrialClick(OnTrialClicked, true);
                }
                else
                {
                    ChartNotificationCenter.SubscribeOnTrialClick(OnTrialClicked, false);
                }
            };
        }

        /// <summary>
        /// Wraps the chart type in a configuration with default settings and forwards it.
        /// </summary>
        [Obsolete("Usage of direct chart type is deprecated, use the version with ChartConfiguration instead.")]
        public void Initialize(ChartType type)
        {
            var configuration = new ChartConfiguration
            {
                ChartType = type
            };
            Initialize(configuration);
        }

        /// <summary>
        /// Turns panning and zoom off, stores the type and configuration, then styles the axes for
        /// the chart type; ranges go into the axis fields so UpdateAxes can later shift from them.
        /// Types not listed keep the library's default axes. Call this before adding a cursor,
        /// since _cursorStyle is read when the cursor tool is set up.
        /// </summary>
        public void Initialize(ChartConfiguration configuration)
        {
            // Mouse panning and zooming are off for every type; only the ESI case turns vertical
            // panning back on.
            Chart.Panning.Allow = ScrollModes.None;
            Chart.Zoom.Direction = ZoomDirections.None;
            _chartType = configuration.ChartType;
            _chartConfiguration = configuration;

            switch (_chartType)
            {
                case ChartType.Broncho_Challenge_Fev1_Fall:
                    {
                        _bottomAxes = new Tuple<double, double>(0, 100);
                        _leftAxes = new Tuple<double, double>(-50, 7);
                        Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);
                        Chart.Axes.Bottom.Ticks.Visible = true;
                        Chart.Axes.Bottom.Labels.Visible = true;
                        Chart.Axes.Bottom.AxisPen.Visible = true;
                        Chart.Axes.Bottom.AxisPen.Width = 1;
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Ticks.Visible = true;
                        Chart.Axes.Left.Increment = 1;
                        Chart.Axes.Left.Labels.Visible = true;
                        Chart.Axes.Left.AxisPen.Visible = true;
                        Chart.Axes.Left.AxisPen.Width = 1;

                        // Both makes the cursor tool follow X and Y, giving a crosshair on this
                        // chart.
                        _cursorStyle = CursorToolStyles.Both;
                        break;
                    }
                case ChartType.FVC_FlowVolume:
                case ChartType.FVC_FlowVolume_PREOnly:
                    {
                        _bottomAxes = new Tuple<double, double>(-1, 10);
                        _leftAxes = new Tuple<double, double>(-12, 14); 
                        Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);
                        Chart.Axes.Bottom.AxisPen.Width = 1;
                        Chart.Axes.Bottom.Increment = 1;
                        Chart.Axes.Bottom.AxisPen.Visible = true;
                        Chart.Axes.Bottom.Grid.Visible = true;
                        Chart.Axes.Bottom.Grid.Style = DashStyles.Dot;
                        Chart.Axes.Bottom.Grid.Width = 0.5;
                        Chart.Axes.Bottom.Grid.DrawEvery = 1;
                        Chart.Axes.Bottom.Ticks.Width = 0.5;
                        Chart.Axes.Bottom.Ticks.Visible = true;
                        Chart.Axes.Bottom.Ticks.Color = Colors.Black;
                        Chart.Axes.Bottom.Labels.Font.Size = 8;
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.AxisPen.Width = 1;
                        Chart.Axes.Left.Increment = 1;
                        Chart.Axes.Left.AxisPen.Visible = true;
                        Chart.Axes.Left.Grid.Visible = true;
                        Chart.Axes.Left.Grid.Style = DashStyles.Dot;
                        Chart.Axes.Left.Grid.Width = 0.5;
                        Chart.Axes.Left.Grid.DrawEvery = 1;
                        Chart.Axes.Left.Ticks.Width = 0.5;
                        Chart.Axes.Left.Ticks.Visible = true;
                        Chart.Axes.Left.Ticks.Color = Colors.Black;
                        Chart.Axes.Left.Labels.Font.Size = 8;
                        // Adds a horizontal line across the left range at y = 0; for (-12, 14) it
                        // sits at 12 / 26 × 100 ≈ 46.2 percent.
                        AddCustomHorizontalAxis(_leftAxes);
                        _cursorStyle = CursorToolStyles.Both;
                        break;
                    }
                case ChartType.FVC_FlowVolumeStaggered:
                case ChartType.FVC_VolumeTime:
                    {
                        _bottomAxes = new Tuple<double, double>(-1, 7);
                        _leftAxes = new Tuple<double, double>(0, 8);
                        Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);
                        Chart.Axes.Bottom.AxisPen.Width = 1;
                        Chart.Axes.Bottom.Increment = 1;
                        Chart.Axes.Bottom.Ticks.Visible = false;
                        Chart.Axes.Bottom.Labels.Font.Bold = false;
                        Chart.Axes.Bottom.Labels.Font.Size = 8;
                        Chart.Axes.Bottom.Grid.DrawEvery = 1;
                        Chart.Axes.Bottom.Grid.Visible = true;
                        Chart.Axes.Bottom.Grid.Style = DashStyles.Dot;

                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.AxisPen.Width = 0;
                        Chart.Axes.Left.Increment = 1;
                        Chart.Axes.Left.Ticks.Visible = false;
                        Chart.Axes.Left.Labels.Font.Size = 8;
                        Chart.Axes.Left.Labels.Visible = true;
                        Chart.Axes.Left.Labels.Font.Bold = false;
                        Chart.Axes.Left.Grid.Visible = true;
                        Chart.Axes.Left.Grid.DrawEvery = 1;
                        Chart.Axes.Left.Grid.Style = DashStyles.Dot;


                        _cursorStyle = CursorToolStyles.Both;

                        break;
                    }
                case ChartType.FVC_VolumeTimeStaggered:
                case ChartType.FVC_FlowVolumeAtsStandard:
                case ChartType.FVC_VolumeTimeAtsStandard:
                case ChartType.FVC_RealTime_FlowVolume:
                    {
                        _bottomAxes = new Tuple<double, double>(-10, 10);
                        _leftAxes = new Tuple<double, double>(-12, 14);
                        Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);
                        Chart.Axes.Bottom.AxisPen.Visible = true;
                        Chart.Axes.Bottom.Grid.Visible = false;
                        Chart.Axes.Bottom.AxisPen.Width = 1;
                        Chart.Axes.Bottom.Labels.Font.Size = 8;
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Grid.Visible = false;
                        Chart.Axes.Left.AxisPen.Visible = true;
                        Chart.Axes.Left.AxisPen.Width = 1;
                        Chart.Axes.Left.Labels.Font.Size = 8;

                        AddCustomHorizontalAxis(_leftAxes);

                        break;
                    }
                case ChartType.FVC_RealTime_VolumeTime:
                    {
                        _bottomAxes = new Tuple<double, double>(-0, 15);
                        _leftAxes = new Tuple<double, double>(-7, 7);
                        Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);
                        Chart.Axes.Bottom.AxisPen.Visible = true;
                        Chart.Axes.Bottom.Grid.Visible = false;
                        Chart.Axes.Bottom.AxisPen.Width = 1;
                        Chart.Axes.Bottom.Labels.Font.Size = 8;
                        Chart.Axes.Bottom.Increment = 1;
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Grid.Visible = false;
                        Chart.Axes.Left.Labels.Font.Size = 8;
                        Chart.Axes.Left.AxisPen.Visible = true;
                        Chart.Axes.Left.AxisPen.Width = 1;

                        AddCustomHorizontalAxis(_leftAxes);
                        break;
                    }
                case ChartType.MVV_VolumeTime:
                case ChartType.VC_VolumeTime:
                    {
                        // VC gets a 60-unit bottom range with ticks every 5, giving 12 intervals;
                        // MVV gets 12 units with ticks every 1.
                        _bottomAxes = new Tuple<double, double>(0, _chartType == ChartType.VC_VolumeTime ? 60 : 12);
                        _leftAxes = new Tuple<double, double>(-7, 7);
                        Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);
                        Chart.Axes.Bottom.Increment = _chartType == ChartType.VC_VolumeTime ? 5 : 1;
                        Chart.Axes.Bottom.AxisPen.Width = 1;
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Grid.Visible = false;
                        Chart.Axes.Left.AxisPen.Visible = true;
                        Chart.Axes.Left.AxisPen.Width = 1;

                        AddCustomHorizontalAxis(_leftAxes);
                        break;
                    }
                case ChartType.VC_RealTime_VolumeTime:
                case ChartType.MVV_RealTime_VolumeTime:
                    {
                        // Same ranges as the non-real-time case, but both types tick every 1, so
                        // the VC real-time axis has 60 intervals.
                        _bottomAxes = new Tuple<double, double>(0, _chartType == ChartType.VC_RealTime_VolumeTime ? 60 : 12);
                        _leftAxes = new Tuple<double, double>(-7, 7);
                        Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);
                        Chart.Axes.Bottom.Increment = 1;
                        Chart.Axes.Bottom.AxisPen.Width = 1;
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Grid.Visible = false;
                        Chart.Axes.Left.AxisPen.Visible = true;
                        Chart.Axes.Left.AxisPen.Width = 1;

                        AddCustomHorizontalAxis(_leftAxes);
                        break;
                    }
                case ChartType.OXY_Position:
                    {
                        _rightAxes = new Tuple<double, double>(0, 5);
                        Chart.Axes.Right.SetMinMax(_rightAxes.Item1, _rightAxes.Item2);
                        Chart.Axes.Right.Grid.Visible = true;
                        Chart.Axes.Right.Grid.DrawEvery = 1;
                        // The bottom axis of the oximetry types holds date values; GetDateTimeStep
                        // turns the named step into an increment on that scale.
                        Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeSteps.ThirtyMinutes);
                        Chart.Axes.Bottom.Labels.DateTimeFormat = "HH:mm:ss";
                        Chart.Axes.Bottom.Labels.Visible = false;
                        break;
                    }
                case ChartType.OXY_Vmu:
                    {
                        _leftAxes = new Tuple<double, double>(0, 400);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Grid.Visible = true;
                        Chart.Axes.Left.Grid.DrawEvery = 1;
                        Chart.Axes.Left.Labels.Font.Color = Color.FromRgb(255, 0, 0);

                        Chart.Axes.Right.Grid.Visible = false;
                        Chart.Axes.Right.Grid.DrawEvery = 1;
                        Chart.Axes.Right.Labels.Font.Color = Color.FromRgb(95, 48, 226);

                        Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeSteps.ThirtyMinutes);
                        Chart.Axes.Bottom.Labels.DateTimeFormat = "HH:mm:ss";
                        Chart.Axes.Bottom.Labels.Visible = true;
                        break;
                    }
                case ChartType.OXY_SpO2_RealTime:
                    {
                        _leftAxes = new Tuple<double, double>(50, 100);
                        // Real-time charts start with a five-minute window from now;
                        // UpdateAxesDate opens a fresh one once points pass its end.
                        _dateAxes = new Tuple<DateTime, DateTime>(DateTime.Now, DateTime.Now.AddMinutes(5));
                        Chart.Axes.Bottom.Labels.DateTimeFormat = "HH:mm:ss";
                        Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeSteps.OneMinute);
                        Chart.Axes.Bottom.SetMinMax(_dateAxes.Item1, _dateAxes.Item2);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        break;
                    }
                case ChartType.OXY_Bpm_RealTime:
                    {
                        _leftAxes = new Tuple<double, double>(40, 200);
                        _dateAxes = new Tuple<DateTime, DateTime>(DateTime.Now, DateTime.Now.AddMinutes(5));
                        Chart.Axes.Bottom.Labels.DateTimeFormat = "HH:mm:ss";
                        Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeSteps.OneMinute);
                        Chart.Axes.Bottom.SetMinMax(_dateAxes.Item1, _dateAxes.Item2);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        break;
                    }
                case ChartType.OXY_SpO2Bpm:
                case ChartType.OXY_SpO2BpmWithDesat:
                    {
                        _leftAxes = new Tuple<double, double>(60, 100);
                        _rightAxes = new Tuple<double, double>(20, 180);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Right.SetMinMax(_rightAxes.Item1, _rightAxes.Item2);
                        Chart.Axes.Bottom.Ticks.Visible = true;
                        Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeSteps.ThirtyMinutes);
                        Chart.Axes.Bottom.Labels.DateTimeFormat = "HH:mm:ss";
                        Chart.Axes.Bottom.Labels.Visible = true;
                        break;
                    }
                case ChartType.OXY_Oxygen:
                    {
                        _leftAxes = new Tuple<double, double>(60, 100);
                        _rightAxes = new Tuple<double, double>(20, 180);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Right.SetMinMax(_rightAxes.Item1, _rightAxes.Item2);
                        Chart.Axes.Bottom.Labels.DateTimeFormat = "HH:mm:ss";
                        Chart.Axes.Bottom.Labels.Visible = true;
                        Chart.Axes.Top.AxisPen.Visible = true;
                        Chart.Axes.Top.AxisPen.Width = 1;
                        Chart.Axes.Left.Labels.Visible = false;
                        Chart.Axes.Right.Labels.Visible = false;
                        Chart.Walls.Back.Gradient.StartColor = Color.FromRgb(255, 255, 255);
                        Chart.Walls.Back.Gradient.EndColor = Color.FromRgb(255, 255, 255);
                        Chart.Walls.Back.Visible = true;
                        Chart.Walls.Back.Pen.Color = Color.FromRgb(0, 0, 0);
                        break;
                    }
                case ChartType.OXY_BpmBar:
                    {
                        _leftAxes = new Tuple<double, double>(0, 90);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Increment = 20;
                        Chart.Axes.Bottom.Labels.Visible = false;
                        break;
                    }
                case ChartType.OXY_SpO2Bar:
                    {
                        _leftAxes = new Tuple<double, double>(0, 90);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Increment = 20;
                        Chart.Axes.Bottom.Labels.Visible = false;
                        break;
                    }
                case ChartType.OXY_PlethysmographicCurve:
                    {
                        // The plethysmographic curve draws with no axes on a transparent
                        // background.
                        Chart.Background = Brushes.Transparent;
                        Chart.Axes.Left.Visible = false;
                        Chart.Axes.Bottom.Visible = false;
                        break;
                    }
                case ChartType.OXY_SleepDesatBar:
                    {
                        _leftAxes = new Tuple<double, double>(0, 300);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Bottom.Labels.Visible = false;
                        break;
                    }
                case ChartType.Calibration_FlowVolume:
                    {
                        _leftAxes = new Tuple<double, double>(-14, 14);
                        // Only the left range is fixed; the bottom axis scales to the data.
                        Chart.Axes.Bottom.Automatic = true;
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Grid.Visible = false;
                        Chart.Axes.Left.AxisPen.Visible = true;
                        Chart.Axes.Left.AxisPen.Width = 1;
                        AddCustomHorizontalAxis(_leftAxes);
                        break;
                    }
                case ChartType.SPIRO_TREND:
                    {
                        _bottomAxes = new Tuple<double, double>(0, 9);
                        _leftAxes = new Tuple<double, double>(0, 7.5);
                        Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);
                        Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                        Chart.Axes.Left.Grid.DrawEvery = 1;
                        Chart.Axes.Left.AxisPen.Width = 1;
                        Chart.Axes.Left.AxisPen.Visible = true;
                        Chart.Axes.Left.Labels.Font.Size = 5;
                        Chart.Axes.Left.Ticks.Length = 5;
                        Chart.Axes.Left.Ticks.Visible = true;
                        Chart.Axes.Left.Ticks.Color = Chart.Axes.Bottom.AxisPen.Color;
                        Chart.Axes.Left.Labels.Font.Color = Chart.Axes.Bottom.AxisPen.Color;

                        Chart.Axes.Bottom.Grid.DrawEvery = 1;
                        Chart.Axes.Bottom.AxisPen.Width = 1;
                        Chart.Axes.Bottom.Labels.Font.Size = 5;
                        Chart.Axes.Bottom.Ticks.Length = 5;
                        Chart.Axes.Bottom.Ticks.Visible = true;
                        Chart.Axes.Bottom.Ticks.Color = Chart.Axes.Bottom.AxisPen.Color;
                        Chart.Axes.Bottom.Labels.Font.Color = Chart.Axes.Bottom.AxisPen.Color;

                        // The trend chart hides the overlay cursor element.
                        Cursor.Visibility = Visibility.Hidden;
                        break;
                    }
                case ChartType.ESI:
                {
                    // ESI is the only type that allows panning, and only vertically.
                    Chart.Panning.Allow = ScrollModes.Vertical;
                    _leftAxes = new Tuple<double, double>(0, 10);
                    _dateAxes = new Tuple<DateTime, DateTime>(new DateTime(2015, 7, 9), new DateTime(2024, 7, 15));
                    Chart.Axes.Bottom.Labels.DateTimeFormat = "dd/MM/yyyy";
                    Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeSteps.OneYear);
                    Chart.Axes.Bottom.SetMinMax(_dateAxes.Item1, _dateAxes.Item2);
                    Chart.Axes.Bottom.AxisPen.Width = 1;
                    Chart.Axes.Bottom.Ticks.Visible = true;
                    Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);
                    Chart.Axes.Left.Grid.DrawEvery = 2;
                    break;
                }
            }

            // Sizes the overlay cursor line to the control; Height is NaN unless the control's
            // height was set explicitly.
            Cursor.Height = Height;
        }

        /// <summary>
        /// The service gets this control, the chart type set by Initialize, and the given session
        /// and colours.
        /// </summary>
        public ValneviaChartService GenerateService(Session session, Dictionary<int, ColorWrapper> colorLines)
        {
            return new TeeChartService(this, _chartType, session, colorLines);
        }

        /// <summary>
        /// With a Y value the point goes in as (x, y) and, when dynamic axes are on, the axis
        /// windows may shift by one unit; without a Y value, x goes to the single-value overload of
        /// Add and no axis update runs.
        /// </summary>
        public void AddPoint(int lineType, float x, float? y = null)
        {
            if (y != null)
            {
                Chart.Series[lineType].Add(x, y);

                if (_dynamicAxis)
                {
                    UpdateAxes(lineType, x, (float)y);
                }
            }
            else
            {
                Chart.Series[lineType].Add(x);
            }
        }

        /// <summary>
        /// After adding, pushes the bottom maximum out by 2 whenever x comes within 1 of it; for
        /// example, maximum 10 and x 9.2 give a new maximum of 12. Repaint is on only while the
        /// maximum changes.
        /// </summary>
        public void AddPointAndResize(int lineType, float x, float? y = null)
        {
            AddPoint(lineType, x, y);

            if (Chart.Axes.Bottom.Maximum - x <= 1)
            {
                Chart.AutoRepaint = true;
                Chart.Axes.Bottom.Maximum += 2;
                Chart.AutoRepaint = false;
            }
        }

        /// <summary>
        /// Materialises both sequences to arrays and uses the float array overload; the arrays are
        /// passed as they are, so both sequences should have the same length.
        /// </summary>
        public void AddPoints(int lineType, IEnumerable<float> x, IEnumerable<float> y)
        {
            AddPoints(lineType, x.ToArray(), y.ToArray());
        }

        /// <summary>
        /// Adds the pairs in one call without toggling repaint.
        /// </summary>
        public void AddPoints(int lineType, float[] x, float[] y)
        {
            Chart.Series[lineType].Add(x, y, true);
        }

        public void AddPoints(int lineType, int[] x, int[] y)
        {
            // Repaint is off while the batch goes in and back on afterwards.
            Chart.AutoRepaint = false;
            Chart.Series[lineType].Add(x, y, true);
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Adds pairs one by one with repaint off, then repaints the series once at the end.
        /// </summary>
        public void AddPoints(int lineType, IEnumerable<(double X, double Y)> values)
        {
            Chart.AutoRepaint = false;
            foreach (var (x, y) in values)
            {
                Chart.Series[lineType].Add(x, y);
            }
            Chart.AutoRepaint = true;
            Chart.Series[lineType].Repaint();
        }

        /// <summary>
        /// The date is stored through the DateTime overload of Add with an empty label; the dynamic
        /// update looks only at the date.
        /// </summary>
        public void AddPoint(int lineType, DateTime value, float? y)
        {
            _isDatetime = true;
            Chart.Series[lineType].Add(value, y, "");

            if (_dynamicAxis)
            {
                UpdateAxesDate(lineType, value);
            }
        }

        /// <summary>
        /// Creates a 3-pixel line keyed by tag, registers hover handlers for the info block, and
        /// adds it to the chart. The axes value picks the vertical axis as 0 top, 1 bottom, 2 left,
        /// 3 right; null or any other value leaves the default. A tag already in Series makes
        /// Dictionary.Add throw before the chart changes.
        /// </summary>
        public void AddOxyLine(int tag, int? axes, bool dash, int trialId = 0)
        {
            Series.Add(tag, new Line());

            // Order None keeps points in insertion order instead of sorting them by X.
            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;

            ((Line)Series[tag]).LinePen.Width = 3;
            Series[tag].MouseEnter += OnSeriesMouseEnter;
            Series[tag].MouseLeave += OnSeriesMouseLeave;

            if (dash)
            {
                ((Line)Series[tag]).LinePen.Style = DashStyles.Dash;
            }
            Chart.Series.Add(Series[tag]);

            if (axes != null)
            {
                if (axes == 0)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Top;
                }
                else if (axes == 1)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Bottom;
                }
                else if (axes == 2)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Left;
                }
                else if (axes == 3)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Right;
                }
            }
        }

        /// <summary>
        /// Plain Gantt series keyed by tag with the same axis mapping as AddOxyLine; dash and
        /// trialId are not used here.
        /// </summary>
        public void AddGantt(int tag, int? axes, bool dash, int trialId = 0)
        {
            Series.Add(tag, new Gantt());
            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;

            Chart.Series.Add(Series[tag]);
            if (axes != null)
            {
                if (axes == 0)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Top;
                }
                else if (axes == 1)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Bottom;
                }
                else if (axes == 2)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Left;
                }
                else if (axes == 3)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Right;
                }
            }

        }

        /// <summary>
        /// Builds a half-transparent Gantt with a 3-pixel black outline and 30-pixel-tall bars, or
        /// 10-pixel bars with subAxes. With subAxes and axes 2 the bars go on a left sub-axis fixed
        /// at 60 to 100 with hidden labels.
        /// </summary>
        public void AddCustomGantt(int tag, int? axes, bool dash, bool subAxes=false)
        {
            Series.Add(tag, new Gantt());
            ((Gantt)Series[tag]).ColorEach = true;
            ((Gantt)Series[tag]).Transparency = 50;

            ((Gantt)Series[tag]).LinePen.Visible = true;
            ((Gantt)Series[tag]).LinePen.Style = DashStyles.Solid;
            ((Gantt)Series[tag]).LinePen.Color = Color.FromRgb(0, 0, 0);
            ((Gantt)Series[tag]).LinePen.Width = 3;

            ((Gantt)Series[tag]).Pointer.Style = PointerStyles.Rectangle;
            ((Gantt)Series[tag]).Pointer.VertSize = 30;
            if (subAxes)
            {
                ((Gantt)Series[tag]).Pointer.VertSize = 10;
            }
            ((Gantt)Series[tag]).Pointer.InflateMargins = true;

            Series[tag].Legend.Visible = false;

            Chart.Series.Add(Series[tag]);
            if (axes != null)
            {
                // The sub-axis is created only when subAxes is set, an axes value is given and no
                // sub-axis exists yet; later sub-axis Gantts reuse the same one.
                if (subAxes && Chart.Axes.Left.SubAxes.Count == 0)
                {
                    Chart.Axes.Left.SubAxes.Add();
                    Chart.Axes.Left.SubAxes[0].Minimum = 60;
                    Chart.Axes.Left.SubAxes[0].Maximum = 100;
                    Chart.Axes.Left.SubAxes[0].Automatic = false;
                    Chart.Axes.Left.SubAxes[0].Labels.Visible = false;
                }
                if (axes == 0)
                {
                    ((Gantt)Series[tag]).CustomVertAxis = Chart.Axes.Top;
                }
                else if (axes == 1)
                {
                    ((Gantt)Series[tag]).CustomVertAxis = Chart.Axes.Bottom;
                }
                else if (axes == 2)
                {
                    if (subAxes)
                    {
                        ((Gantt)Series[tag]).CustomVertAxis = Chart.Axes.Left.SubAxes[0];
                    } else
                    {
                        ((Gantt)Series[tag]).CustomVertAxis = Chart.Axes.Left;
                    }
                }
                else if (axes == 3)
                {
                    ((Gantt)Series[tag]).CustomVertAxis = Chart.Axes.Right;
                }
            }
        }

        /// <summary>
        /// A colour with alpha 0 makes the point invisible while it still extends the series and,
        /// with dynamic axes on, can move the date window.
        /// </summary>
        public void AddTransparentPoint(int lineTag, DateTime value, float? y)
        {
            AddColoredPoint(lineTag, value, y, Color.FromArgb(0, 125, 125, 125));
        }

        /// <summary>
        /// Adds a dated point with its own colour and, when dynamic axes are on, lets
        /// UpdateAxesDate reset the window if the date passes its end.
        /// </summary>
        public void AddColoredPoint(int lineTag, DateTime value, float? y, Color pointColor)
        {
            _isDatetime = true;
            Chart.Series[lineTag].Add(value, y, pointColor);

            if (_dynamicAxis)
            {
                UpdateAxesDate(lineTag, value);
            }
        }

        /// <summary>
        /// Adds a bar from start to end at height y with no label; this overload does not register
        /// the tag in GanttTag, so the Gantt mouse handlers ignore such bars.
        /// </summary>
        public void AddGanttPoint(int ganttTag, DateTime startTime, DateTime endTime, double y)
        {
            (Chart.Series[ganttTag] as Gantt).Add(startTime, endTime, y, "");
        }

        /// <summary>
        /// Adds a bar as OLE Automation dates, stores the text in ValueFormat so GetListGantt can
        /// return it, sets the caption offset, and lays a 90 percent transparent text band with the
        /// Gantt's tag over the same span. The tag goes into GanttTag so the Gantt mouse handlers
        /// see this bar, and SetBandValue later finds its band through that shared tag.
        /// </summary>
        public void AddGanttPoint(int ganttTag, DateTime startTime, DateTime endTime, double y, string text, int offsetBandTextY = -65)
        {
            (Chart.Series[ganttTag] as Gantt).Add(startTime.ToOADate(), endTime.ToOADate(), y, text);
            Chart.Series[ganttTag].ValueFormat = text;
            this.offsetBandTextY = offsetBandTextY;

            AddTextBand(new Tuple<int, object>(ganttTag, null), new Tuple<bool, bool>(false, false), startTime.ToOADate(), endTime.ToOADate(), Color.FromArgb(128, 50, 50, 50), Color.FromArgb(0, 255, 50, 50), 1, text, 90); 
            GanttTag.Add(ganttTag);
        }

        /// <summary>
        /// Only with exactly two points, the first point takes the second one's X, so both sit at
        /// the same X; other counts leave the series as it is.
        /// </summary>
        public void SetFirstPointEqualSecondPoint(int lineTag)
        {
            if (Chart.Series[lineTag].Count == 2)
            {
                Chart.Series[lineTag].XValues[0] = Chart.Series[lineTag].XValues[1];
                Chart.AutoRepaint = false;
                Chart.AutoRepaint = true;
            }
        }
        /// <summary>
        /// Looks the series up through the tag map and builds a WPF colour from the wrapper's
        /// channels.
        /// </summary>
        public void SetLineColor(int seriesIdentity, ColorWrapper color)
        {
            Series[seriesIdentity].Color = Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// Colours the Gantt points whose Y value equals value, since the range starts and ends at
        /// the same number.
        /// </summary>
        public void SetGantColor(int tagGantt, int value, Color color)
        {
            Chart.Series[tagGantt].ColorRange(Chart.Series[tagGantt].YValues, value, value, color);
        }

        /// <summary>
        /// Stores the label texts and hooks the right axis label event; each call adds another
        /// subscription.
        /// </summary>
        public void SetLabelPositionGraph(List<string> labelsAxe)
        {
            this.labelsAxe = labelsAxe;
            Chart.Axes.Right.GetAxisDrawLabel += Right_GetAxisDrawLabel;
        }

        /// <summary>
        /// Replaces the right axis label at value n (0 to 5) with labelsAxe[n] when the list is
        /// long enough; other values and missing entries keep the default text. With three strings,
        /// labels 0, 1 and 2 are replaced and 3 to 5 keep their defaults.
        /// </summary>
        private void Right_GetAxisDrawLabel(object sender, GetAxisDrawLabelEventArgs e)
        {
            switch (e.LabelValue)
            {
                case 0:
                    {
                        if (labelsAxe.Count >= 1)
                        {
                            e.Text = labelsAxe[0];
                        }
                        break;
                    }
                case 1:
                    {
                        if (labelsAxe.Count >= 2)
                        {
                            e.Text = labelsAxe[1];
                        }
                        break;
                    }
                case 2:
                    {
                        if (labelsAxe.Count >= 3)
                        {
                            e.Text = labelsAxe[2];
                        }
                        break;
                    }
                case 3:
                    {
                        if (labelsAxe.Count >= 4)
                        {
                            e.Text = labelsAxe[3];
                        }
                        break;
                    }
                case 4:
                    {
                        if (labelsAxe.Count >= 5)
                        {
                            e.Text = labelsAxe[4];
                        }
                        break;
                    }
                case 5:
                    {
                        if (labelsAxe.Count >= 6)
                        {
                            e.Text = labelsAxe[5];
                        }
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Same axis numbering as AddOxyLine: 0 top, 1 bottom, 2 left, 3 right; other values change
        /// nothing.
        /// </summary>
        public void SetGridColor(int axes, ColorWrapper color)
        {
            if (axes == 0)
            {
                Chart.Axes.Top.Grid.Color = Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue) ;
            }
            else if (axes == 1)
            {
                Chart.Axes.Bottom.Grid.Color = Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
            }
            else if (axes == 2)
            {
                Chart.Axes.Left.Grid.Color = Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
            }
            else if (axes == 3)
            {
                Chart.Axes.Right.Grid.Color = Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
            }
        }

        /// <summary>
        /// The cast requires the tagged series to be a Line or a type derived from it.
        /// </summary>
        public void SetLineThickness(int seriesIdentity, double thickness)
        {
            ((Line)Series[seriesIdentity]).LinePen.Width = thickness;
        }

        /// <summary>
        /// Creates a ColorBand tool on Chart.Chart, wires its drag and click events, and records it
        /// in _bands under a fresh entity number. The tool's Tag becomes (entity, tag), which every
        /// later search and removal reads from Chart.Tools. Non-empty text gets a 24-point bold
        /// TextBlock stored under the entity, and empty or null text stores null. The axes value
        /// uses 0 top, 1 bottom, 2 left, 3 right, and any other value leaves the band's axis unset.
        /// </summary>
        public void AddBand(Tuple<int, object> tag, Tuple<bool,bool> resize, double start, double end, Color colorFill, Color colorStroke, int axes, string text, int transparency=0)
        {
            Chart.AutoRepaint = true;
            _entity++;

            var color = new ColorBand(Chart.Chart)
            {
                Color = colorFill,
                Transparency = transparency,
                ResizeStart = resize.Item1,
                ResizeEnd = resize.Item2,
            };
            // Subscribe drag events
            color.StartLine.EndDragLine += OnBandDragStart;
            // The end-drag event of the start line feeds BandDragStart and that of the end line
            // feeds BandDragEnd, so both fire when a line drag finishes; the plain drag events
            // only keep repaint on during the move.
            color.EndLine.EndDragLine += OnBandDragEnd;
            color.StartLine.DragLine += OnBandDrag;
            color.EndLine.DragLine += OnBandDrag;
            color.Click += BandClick;

            // Define band star, ent, pen color
            color.Start = start;
            // Start and end are set after construction and the event wiring, followed by the
            // stroke colour of both edge lines and the outline.
            color.End = end;
            color.StartLinePen.Color = colorStroke;
            color.EndLinePen.Color = colorStroke;
            color.Pen.Color = colorStroke;
            // Item1 is the unique entity number; Item2 is the caller's (tag, object) pair.
            color.Tag = new Tuple<int, Tuple<int, object>>(_entity, tag);

            if (text != null && text != "") // There is text
            {
                 
                // The first shift uses the band's pixel width and 50 pixels up; BandText later
                // recentres the caption on the band.
                _bandsText.Add(_entity, new TextBlock
                {
                    FontSize = 24,
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Text = text,
                    FontWeight = FontWeights.Bold,
                    RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(color.End) - Chart.Axes.Bottom.CalcXPosValue(color.Start), -50)
                });

            } else
            {
                _bandsText.Add(_entity, null);
            }

            if (axes == 0)
            {
                color.Axis = Chart.Axes.Top;
            }
            else if (axes == 1)
            {
                color.Axis = Chart.Axes.Bottom;
            }
            else if (axes == 2)
            {
                color.Axis = Chart.Axes.Left;
            }
            else if (axes == 3)
            {
                color.Axis = Chart.Axes.Right;
            }

            _bands.Add(color);
            // Repaint is left on after the band is added.
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Same steps as AddBand, except that it switches the control into custom text mode, uses a
        /// 12-point font and starts the caption at the band end's pixel X, 50 pixels down.
        /// </summary>
        public void AddTextBand(Tuple<int, object> tag, Tuple<bool, bool> resize, double start, double end, Color colorFill, Color colorStroke, int axes, string text, int transparency = 0)
        {
            _customTextBand = true;
            Chart.AutoRepaint = true;
            _entity++;

            var color = new ColorBand(Chart.Chart)
            {
                Color = colorFill,
                Transparency = transparency,
                ResizeStart = resize.Item1,
                ResizeEnd = resize.Item2,
            };
            // Subscribe drag events
            color.StartLine.EndDragLine += OnBandDragStart;
            color.EndLine.EndDragLine += OnBandDragEnd;
            color.StartLine.DragLine += OnBandDrag;
            color.EndLine.DragLine += OnBandDrag;
            color.Click += BandClick;

            // Define band star, ent, pen color
            color.Start = start;
            color.End = end;
            color.StartLinePen.Color = colorStroke;
            color.EndLinePen.Color = colorStroke;
            color.Pen.Color = colorStroke;
            color.Tag = new Tuple<int, Tuple<int, object>>(_entity, tag);

            if (text != null && text != "") // There is text
            {

                _bandsText.Add(_entity, new TextBlock
                {
                    FontSize = 12,
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Text = text,
                    FontWeight = FontWeights.Bold,
                    RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(color.End), 50)
                });

            }
            else
            {
                _bandsText.Add(_entity, null);
            }

            if (axes == 0)
            {
                color.Axis = Chart.Axes.Top;
            }
            else if (axes == 1)
            {
                color.Axis = Chart.Axes.Bottom;
            }
            else if (axes == 2)
            {
                color.Axis = Chart.Axes.Left;
            }
            else if (axes == 3)
            {
                color.Axis = Chart.Axes.Right;
            }

            _bands.Add(color);
            Chart.AutoRepaint = true;
        }
        /// <summary>
        /// Exposes GetBands to the interface as value tuples holding the same values.
        /// </summary>
        List<((int id, object seriesSender), double start, double end)> IChart.GetBands() => GetBands().ConvertAll(b => ((b.Item1.Item1, b.Item1.Item2), b.Item2, b.Item3));

        /// <summary>
        /// Reads every ColorBand in Chart.Tools and returns the caller's (tag, object) pair with
        /// the band's start and end, in tool order rather than sorted. A band whose end line lies
        /// before its start line is written back swapped, so afterwards its start is the smaller
        /// value.
        /// </summary>
        public List<Tuple<Tuple<int, object>, double, double>> GetBands()
        {
            var bands = new List<Tuple<Tuple<int, object>, double, double>>();

            foreach (var tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;

                    // Get band values
                    double inicio = band.StartLine.Value;
                    // Values come from the edge lines, which follow a drag.
                    double fim = band.EndLine.Value;

                    // Exchange points so that Start is always lower than End
                    if (fim < inicio)
                    {
                        band.Start = fim;
                        band.End = inicio;
                        inicio = band.Start;
                        fim = band.End;
                    }

                    // store band
                    var newBand = new Tuple<Tuple<int, object>, double, double>((band.Tag as Tuple<int, Tuple<int, object>>).Item2, inicio, fim);
                    bands.Add(newBand);
                }
            }

            return bands;
        }

        /// <summary>
        /// Returns the text, start and end of the first point of each Gantt series in chart order;
        /// each Gantt must hold at least one point.
        /// </summary>
        public List<Tuple<string, double, double>> GetListGantt()
        {
            var gantts = new List<Tuple<string, double, double>>();

            foreach (var serie in Chart.Series)
            {
                if (serie is Gantt)
                {
                    var newGantt = new Tuple<string, double, double>((serie as Gantt).ValueFormat, (serie as Gantt).StartValues[0], (serie as Gantt).EndValues[0]);
                    gantts.Add(newGantt);
                }
            }
            return gantts;
        }

        /// <summary>
        /// Removes the bands created by this class from the chart and forgets their captions; the
        /// entity counter keeps counting.
        /// </summary>
        public void ClearBands()
        {
            foreach (var band in _bands)
            {
                if (band != null)
                {
                    Chart.Tools.Remove(band);
                }
            }

            _bands.Clear();
            _bandsText.Clear();
        }

        /// <summary>
        /// Moves the overlay cursor to the pixel X of value and, only for positive values, sets the
        /// X of every cursor tool in the chart.
        /// </summary>
        public void SetCursorValue(double value)
        {
            Cursor.RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(value), 0);
            foreach (Tool item in Chart.Tools)
            {
                if (item is CursorTool && value > 0)
                {
                    ((CursorTool)item).XValue = value;
                }
            }
        }

        /// <summary>
        /// Same as SetCursorValue without moving the overlay; repaint is turned on afterwards.
        /// </summary>
        public void SetOxyCursorValue(double value)
        {
            foreach (Tool item in Chart.Tools)
            {
                if (item is CursorTool && value > 0)
                {
                    ((CursorTool)item).XValue = value;
                }
            }
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Same steps as SetCursorValue.
        /// </summary>
        public void SetEsiCursorPosition(double value)
        {
            Cursor.RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(value), 0);
            foreach (Tool item in Chart.Tools)
            {
                if (item is CursorTool && value > 0)
                {
                    ((CursorTool)item).XValue = value;
                }
            }
        }

        /// <summary>
        /// Converts a pixel X on the chart into a bottom axis value; every mouse handler here goes
        /// through it.
        /// </summary>
        public double CalcXValueFromMouse(double xMousePosition)
        {
            return Chart.Axes.Bottom.CalcPosPoint(xMousePosition);
        }

        /// <summary>
        /// Returns the X of the point the cursor tool snaps to, read from the series under key 0 in
        /// the tag map.
        /// </summary>
        public double GetCursorValue()
        {
            var index = _cursorTool.SnapToPoint();
            return Series[0].XValues[index];
        }

        /// <summary>
        /// Acts only once a series exists: the cursor snaps to the first series, follows the mouse
        /// and reports through OnCursorChange.
        /// </summary>
        public void SetCursor()
        {
            if (Chart.Series.Count > 0)
            {
                _cursorTool.Snap = true;
                _cursorTool.Style = _cursorStyle;
                // Alpha 0 hides the tool's own line; the visible cursor is the overlay element
                // that OnCursorChange moves.
                _cursorTool.Pen.Color = Color.FromArgb(0, 255, 10, 10);
                _cursorTool.FollowMouse = true;
                _cursorTool.Change += OnCursorChange;
                _cursorTool.CursorClickTolerance = 10;
                _cursorTool.Series = Chart.Series[0];

                Chart.Tools.Add(_cursorTool);
            }
        }

        /// <summary>
        /// Replaces the cursor tool with a new active one bound to the chart, drawn in
        /// half-transparent red and snapping to the first series with zero click tolerance, and
        /// forwards chart mouse moves to ChartMouseMove.
        /// </summary>
        public void SetOxyCursor()
        {
            if (Chart.Series.Count > 0)
            {
                _cursorTool = new CursorTool(Chart.Chart)
                {
                    Active = true,
                    Snap = true,
                    Style = _cursorStyle,
                    Pen = { Color = Color.FromArgb(127, 255, 10, 10) },
                    FollowMouse = true,
                    CursorClickTolerance = 0,

                    Series = Chart.Series[0]
                };
                _cursorTool.Change += OnCursorChange;
                Chart.MouseMove += OnMouseMove;


            }
        }
   
        /// <summary>
        /// Same as SetOxyCursor but with a black pen and a 10-pixel click tolerance.
        /// </summary>
        public void SetEsiCursor()
        {
            if (Chart.Series.Count > 0)
            {
                _cursorTool = new CursorTool(Chart.Chart)
                {
                    Active = true,
                    Snap = true,
                    Style = _cursorStyle,
                    Pen = { Color = Colors.Black },
                    FollowMouse = true,
                    CursorClickTolerance = 10,

                    Series = Chart.Series[0]
                };
                _cursorTool.Change += OnCursorChange;
                Chart.MouseMove += OnMouseMove;
            }
        }

        /// <summary>
        /// Adds a trial line keyed by tag. TrialId lets OnTrialClicked find it, the width is
        /// seriesLineWidth or SeriesLineWidth when 0, and dash switches to a dashed pen. The axes
        /// mapping and duplicate-tag rule match AddOxyLine.
        /// </summary>
        public void AddSeries(int tag, int? axes, bool dash, int trialId = 0, double seriesLineWidth = 0)
        {
            Series.Add(tag, new ValneviaFastLine
            {
                TrialId = trialId,
                SeriesTag = tag
            });

            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;

            ((FastLine)Series[tag]).LinePen.Width = seriesLineWidth == 0 ? SeriesLineWidth : seriesLineWidth;
            // The hover handlers let OnSeriesMouseEnter point the cursor tool at this series while
            // info is on.
            Series[tag].MouseEnter += OnSeriesMouseEnter;
            Series[tag].MouseLeave += OnSeriesMouseLeave;

            if (dash)
            {
                ((FastLine)Series[tag]).LinePen.Style = DashStyles.Dash;
            }
            Chart.Series.Add(Series[tag]);

            if (axes != null)
            {
                if (axes == 0)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Top;
                }
                else if (axes == 1)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Bottom;
                }
                else if (axes == 2)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Left;
                }
                else if (axes == 3)
                {
                    Series[tag].CustomVertAxis = Chart.Axes.Right;
                }
            }
        }

        /// <summary>
        /// Adds an area keyed by tag, filled from the origin in black at alpha 80, with no area
        /// lines.
        /// </summary>
        public void AddAreaSerie(int tag)
        {
            var color = Colors.Black;
            color.A = 80;

            Series.Add(tag, new Area());
            var serie = Series[tag];
            ((Area)serie).UseOrigin = true;
            ((Area)serie).AreaBrush.Visible = true;
            ((Area)serie).AreaBrush.Color = color;
            ((Area)serie).AreaLines.Visible = false;
            ((Area)serie).MultiArea = MultiAreas.None;
            serie.Color = color;
            serie.Legend.Visible = false;

            Chart.Series.Add(Series[tag]);
        }

        /// <summary>
        /// Bubble series keyed by tag; AddBubble fills it.
        /// </summary>
        public void AddBubbleSeries(int tag)
        {
            Series.Add(tag, new Bubble());

            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;

            ((Bubble)Series[tag]).LinePen.Width = SeriesLineWidth;
            Chart.Series.Add(Series[tag]);
        }
        /// <summary>
        /// Thin black line keyed by tag, filled by AddLine with two-point segments.
        /// </summary>
        public void AddLineSeries(int tag)
        {
            Series.Add(tag, new Line());

            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;

            ((Line)Series[tag]).LinePen.Width = 1;
            ((Line)Series[tag]).LinePen.Color = Colors.Black;
            ((Series)Series[tag]).Color = Colors.Black;
            Chart.Series.Add(Series[tag]);
        }

        /// <summary>
        /// Shows circle markers and legend-style marks; mark 0 is hidden by default, which needs at
        /// least one point to exist already.
        /// </summary>
        public void ShowLineSeriesPointsAndMarks(int tag, bool hideFirstPoint = true)
        {
            ((Line)Series[tag]).Pointer.Visible = true;
            ((Line)Series[tag]).Pointer.Style = PointerStyles.Circle;
            ((Line)Series[tag]).Pointer.SizeDouble = 5;
            ((Line)Series[tag]).Pointer.Pen.Visible = true;
            ((Line)Series[tag]).Pointer.Pen.Width = 2;
            ((Series)Series[tag]).Marks.Style = MarksStyles.Legend;
            ((Series)Series[tag]).Marks.Visible = true;
            ((Series)Series[tag]).Marks.Width = 10;
            ((Series)Series[tag]).Marks.Items[0].Visible = !hideFirstPoint;
        }

        /// <summary>
        /// Adds a bubble at (x, y) with radius 0.2 in axis units, a label and its own colour.
        /// </summary>
        public void AddBubble(int tag, float x, float y, string label, Color color)
        {
            (Chart.Series[tag] as Bubble).Add(x, y, 0.2, label, color);
        }

        /// <summary>
        /// Each call appends one segment as two points; consecutive calls on the same series also
        /// join the previous end to the next start.
        /// </summary>
        public void AddLine(int tag, float start_x, float start_y, float end_x, float end_y)
        {
            (Chart.Series[tag] as Line).Add(start_x, start_y);
            (Chart.Series[tag] as Line).Add(end_x, end_y);
        }

        public void AddLine(int tag, double start_x, double start_y, double end_x, double end_y)
        {
            (Chart.Series[tag] as Line).Add(start_x, start_y);
            (Chart.Series[tag] as Line).Add(end_x, end_y);
        }

        /// <summary>
        /// Bar series keyed by tag whose marks show the point labels.
        /// </summary>
        public void AddBar(int tag)
        {
            Series.Add(tag, new Bar());

            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;

            Series[tag].Marks.Style = MarksStyles.Label;

            Chart.Series.Add(Series[tag]);
        }

        /// <summary>
        /// Hooks background clicks, series clicks, double-clicks and the mouse wheel to the public
        /// delegates; each call adds another set of subscriptions.
        /// </summary>
        public void SetClick()
        {
            Chart.ClickBackground += ClickChart;
            Chart.ClickSeries += ClickChartSeries;
            Chart.MouseDoubleClick += DoubleClickChart;
            Chart.MouseWheel += MouseWheelChart;
        }

        /// <summary>
        /// Sets the bottom axis to a window starting at sample _min + _sliderValue of the key-0
        /// series: one hour, five minutes or one minute for zoom types 1 to 3, or the whole record
        /// for 0. It also sets _max to the window length in samples for SlideByOffset. For types 1
        /// to 3, timeStepSeconds is the sampling interval and must not be zero. Returns the window
        /// and the chosen increment.
        /// </summary>
        public (DateTime FirstDate, DateTime LastDate, double ChartIncrement)? SetZoomAndGetIntervalDates(int zoomType, int timeStepSeconds)
        {
            Chart.AutoRepaint = true;
            var timeStep = 0d;
            DateTime startDate;
            DateTime endDate;
            // 1 -> 1h | 2 -> 5min | 3 -> 1min | 0 -> Default

            var start = DateTime.FromOADate(Series[0].XValues.Value[_min + _sliderValue]);

            switch (zoomType)
            {
                case 1:
                    // With a 4-second sampling interval an hour is 3600 / 4 = 900 samples; integer
                    // division drops any remainder.
                    _max = 3600 / timeStepSeconds;
                    timeStep = Utils.GetDateTimeStep(DateTimeSteps.FifteenMinutes);
                    endDate = start.AddHours(1);
                    break;
                case 2:
                    _max = 300 / timeStepSeconds;
                    timeStep = Utils.GetDateTimeStep(DateTimeSteps.OneMinute);
                    endDate = start.AddMinutes(5);
                    break;
                case 3:
                    _max = 60 / timeStepSeconds;
                    timeStep = Utils.GetDateTimeStep(DateTimeSteps.TenSeconds);
                    endDate = start.AddMinutes(1);
                    break;
                case 0:
                    // More than 1800 samples get hourly ticks; 1800 or fewer get minute ticks.
                    if (Series[0].XValues.Count > 1800)
                    {
                        timeStep = Utils.GetDateTimeStep(DateTimeSteps.OneHour);
                    }
                    else
                    {
                        timeStep = Utils.GetDateTimeStep(DateTimeSteps.OneMinute);
                    }

                    // The whole-record case ignores the slider and spans from the first sample to
                    // the last non-zero X.
                    start = DateTime.FromOADate(Series[0].XValues.Value[0]);
                    _max = Series[0].XValues.Count;
                    endDate = DateTime.FromOADate(LastPointValid());
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(zoomType), $"Unexpected zoom zoomType: {zoomType}");
            }

            // Axis values are dates, so the increment and range come from the date step and the
            // two DateTimes.
            Chart.Axes.Bottom.Increment = timeStep;
            Chart.Axes.Bottom.SetMinMax(start, endDate);
            Chart.AutoRepaint = false;
            return (start, endDate, timeStep);
        }

        /// <summary>
        /// Walks back from the last sample and returns the first non-zero X, skipping trailing zero
        /// X values; index 0 is not checked, so a series whose other X values are all zero gives 0.
        /// </summary>
        private double LastPointValid()
        {
            for (int i = Series[0].XValues.Count - 1; i > 0; i--)
            {
                if (Series[0].XValues.Value[i] != 0)
                {
                    return Series[0].XValues.Value[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Moves the window so it starts at sample _min + value and ends at sample _max + value, or
        /// at the last sample when that index is past the end. With _max 900 and value 100 the end
        /// is sample 1000 if the series has at least 1001 samples. A negative offset returns null
        /// and changes nothing; otherwise the offset is also stored as the slider value.
        /// </summary>
        public (DateTime FirstDate, DateTime LastDate)? SlideByOffset(int value)
        {
            if (value < 0)
            {
                return null;
            }
            Chart.AutoRepaint = true;

            _sliderValue = value;
           
            var startDate = DateTime.FromOADate(Series[0].XValues.Value[_min + _sliderValue]);
            var endDate = DateTime.FromOADate(Series[0].XValues.Value[^1]);

            if (_max + _sliderValue <= Series[0].XValues.Value.Length - 1)
            {
                endDate = DateTime.FromOADate(Series[0].XValues.Value[_max + _sliderValue]);
            }

            // Starting 250 ms before the first sample keeps that sample inside the axis instead of
            // on its edge.
            startDate = startDate.AddMilliseconds(-250);

            Chart.Axes.Bottom.SetMinMax(startDate, endDate);
            Chart.AutoRepaint = false;
            return (startDate, endDate);
        }

        /// <summary>
        /// Sets the bottom window directly, with repaint on only for the change.
        /// </summary>
        public void SlideByDate(DateTime startDate, DateTime endDate)
        {
            Chart.AutoRepaint = true;
            Chart.Axes.Bottom.SetMinMax(startDate, endDate);
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Hides bottom-axis bands whose end equals start and shows all other bottom-axis bands.
        /// </summary>
        private void FixBandsBottom(double start)
        {
            foreach (var band in _bands)
            {
                if (band.Axis == Chart.Axes.Bottom)
                {
                    if (start == band.End)
                    {
                        band.Active = false;
                    }
                    else
                    {
                        band.Active = true;
                    }
                }
            }
        }

        /// <summary>
        /// Takes a ColorBand and removes its caption, the tool and the list entry; sender must be a
        /// ColorBand with the (entity, tag) Tag shape.
        /// </summary>
        public void RemoveBand(object sender)
        {
            Chart.AutoRepaint = true;
            var band = sender as ColorBand;
            var entity = (band.Tag as Tuple<int, Tuple<int, object>>).Item1;

            _bandsText.Remove(entity);
            Chart.Tools.Remove(band);
            _bands.Remove(band);

            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Clears the points of the series under this tag; the series itself stays.
        /// </summary>
        public void ClearPoints(int lineType)
        {
            Series[lineType].Clear();
        }

        /// <summary>
        /// A null bound keeps the axis' current value; AXIS_X is the bottom axis and AXIS_Y the
        /// left.
        /// </summary>
        public void SetAxisMinMax(ChartAxis axis, double? min, double? max)
        {
            switch (axis)
            {
                case ChartAxis.AXIS_X:
                    min ??= Chart.Axes.Bottom.Minimum;
                    max ??= Chart.Axes.Bottom.Maximum;

                    Chart.Axes.Bottom.SetMinMax((double)min, (double)max);
                    break;
                case ChartAxis.AXIS_Y:
                    min ??= Chart.Axes.Left.Minimum;
                    max ??= Chart.Axes.Left.Maximum;

                    Chart.Axes.Left.SetMinMax((double)min, (double)max);
                    break;
            }
        }

        /// <summary>
        /// The numbering here differs from the series and band methods: 0 is bottom and 1 is top.
        /// </summary>
        public void SetAxisMinMax(int axis, double min, double max)
        {
            switch (axis)
            {
                case 0:
                    Chart.Axes.Bottom.SetMinMax(min, max);
                    break;
                case 1:
                    Chart.Axes.Top.SetMinMax(min, max);
                    break;
                case 2:
                    Chart.Axes.Left.SetMinMax(min, max);
                    break;
                case 3:
                    Chart.Axes.Right.SetMinMax(min, max);
                    break;
            }
        }

        /// <summary>
        /// Same numbering as the int overload of SetAxisMinMax, with dates, and repaint on only
        /// during the change.
        /// </summary>
        public void SetAxisDatesMinMax(int axis, DateTime min, DateTime max)
        {
            Chart.AutoRepaint = true;
            switch (axis)
            {
                case 0:
                    Chart.Axes.Bottom.SetMinMax(min, max);
                    break;
                case 1:
                    Chart.Axes.Top.SetMinMax(min, max);
                    break;
                case 2:
                    Chart.Axes.Left.SetMinMax(min, max);
                    break;
                case 3:
                    Chart.Axes.Right.SetMinMax(min, max);
                    break;
            }
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Any axis other than X or Y throws.
        /// </summary>
        public (double min, double max) GetAxisMinMax(ChartAxis axis)
        {
            switch (axis)
            {
                case ChartAxis.AXIS_X:
                    return (Chart.Axes.Bottom.Minimum, Chart.Axes.Bottom.Maximum);
                case ChartAxis.AXIS_Y:
                    return (Chart.Axes.Left.Minimum, Chart.Axes.Left.Maximum);
                default:
                    throw new ArgumentOutOfRangeException(nameof(axis));
            }
        }
                
        /// <summary>
        /// Turns dynamic axes on for the given directions; passing false for both leaves earlier
        /// settings untouched.
        /// </summary>
        public void SetDynamicAxis(bool x, bool y)
        {
            if (x | y)
            {
                _dynamicAxis = true;
                _dynamicAxesX = x;
                _dynamicAxesY = y;
            }
        }

        public void ShowInfo(bool value)
        {
            _showInfo = value;
        }

        /// <summary>
        /// Only the text is shown; value is not used.
        /// </summary>
        public void Info(int value, string text)
        {
            InfoText.Text = text;
        }

        /// <summary>
        /// Replaces the series' labels with a list built from the array.
        /// </summary>
        public void CustomLabel(int lineType, string[] labels)
        {
            var list = new StringList();

            foreach (var item in labels)
            {
                list.Add(item);
            }

            Series[lineType].Labels = list;
        }

        /// <summary>
        /// Renders a TIFF of the given size into a new MemoryStream, which the caller owns and must
        /// dispose.
        /// </summary>
        public Stream GetImage(int width, int height)
        {
            var stream = new MemoryStream();
            Chart.Export.Image.TIFF.Height = height;
            Chart.Export.Image.TIFF.Width = width;
            Chart.Export.Image.TIFF.Save(stream);
            return stream;
        }

		/// <summary>
		/// Shifts the stored axis windows by one unit when a point falls outside them and writes
		/// them back: bottom and top for X, left and right for Y. For example, bottom (-1, 7) and x
		/// 7.5 give (0, 8). One point moves a window by one unit at most, however far outside it
		/// lies.
		/// </summary>
		private void UpdateAxes(int lineType, float x, float y)
        {
            if (_dynamicAxesX)
            {
                var min = _bottomAxes.Item1;
                var max = _bottomAxes.Item2;

                if (min > x)
                {
                    min = _bottomAxes.Item1 - 1;
                    max = _bottomAxes.Item2 - 1;
                }

                if (max < x)
                {
                    min = _bottomAxes.Item1 + 1;
                    max = _bottomAxes.Item2 + 1;
                }

                _bottomAxes = new Tuple<double, double>(min, max);
                Chart.Axes.Bottom.SetMinMax(_bottomAxes.Item1, _bottomAxes.Item2);

                // The top axis window follows the same rule independently, starting from its own
                // stored range.
                min = _topAxes.Item1;
                max = _topAxes.Item2;

                if (min > x)
                {
                    min = _topAxes.Item1 - 1;
                    max = _topAxes.Item2 - 1;
                }

                if (max < x)
                {
                    min = _topAxes.Item1 + 1;
                    max = _topAxes.Item2 + 1;
                }

                _topAxes = new Tuple<double, double>(min, max);
                Chart.Axes.Top.SetMinMax(_topAxes.Item1, _topAxes.Item2);
            }

            if (_dynamicAxesY)
            {
                var min = _leftAxes.Item1;
                var max = _leftAxes.Item2;

                if (min > y)
                {
                    min = _leftAxes.Item1 - 1;
                    max = _leftAxes.Item2 - 1;
                }

                if (max < y)
                {
                    min = _leftAxes.Item1 + 1;
                    max = _leftAxes.Item2 + 1;
                }

                _leftAxes = new Tuple<double, double>(min, max);
                Chart.Axes.Left.SetMinMax(_leftAxes.Item1, _leftAxes.Item2);

                min = _rightAxes.Item1;
                max = _rightAxes.Item2;

                if (min > y)
                {
                    min = _rightAxes.Item1 - 1;
                    max = _rightAxes.Item2 - 1;
                }

                if (max < y)
                {
                    min = _rightAxes.Item1 + 1;
                    max = _rightAxes.Item2 + 1;
                }

                _rightAxes = new Tuple<double, double>(min, max);
                Chart.Axes.Right.SetMinMax(_rightAxes.Item1, _rightAxes.Item2);
            }
        }

        /// <summary>
        /// Reacts only when the date passes the window end; the new window starts at the current
        /// clock time, not at the point's date.
        /// </summary>
        private void UpdateAxesDate(int lineType, DateTime date)
        {
            if (date.Ticks > _dateAxes.Item2.Ticks)
            {
                _dateAxes = new Tuple<DateTime, DateTime>(DateTime.Now, DateTime.Now.AddMinutes(5));
                Chart.Axes.Bottom.SetMinMax(_dateAxes.Item1, _dateAxes.Item2);
            }
        }

        /// <summary>
        /// Indexes the chart's axes collection by position.
        /// </summary>
        public void UpdateAxesTicks(int axesIndex, double increment)
        {
            Chart.Axes[axesIndex].Increment = increment;
        }

        /// <summary>
        /// Repaint is on only while the increment changes.
        /// </summary>
        public void SetBottomIncrement(double increment)
        {
            Chart.AutoRepaint = true;
            Chart.Axes.Bottom.Increment = increment;
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Rebuilds the Items overlay: clears it, then adds back the caption of each band that has
        /// one, centred on the band's middle. In normal mode the caption sits 50 pixels up; in
        /// custom text mode it moves 24 pixels left and uses offsetBandTextY. A band from 10 to 20
        /// puts its caption at the pixel X of 15.
        /// </summary>
        private void BandText()
        {
            Items.Children.Clear();

            foreach (var item in Chart.Tools)
            {
                if (item is ColorBand)
                {
                    var band = item as ColorBand;
                    double inicio = band.StartLine.Value;
                    double fim = band.EndLine.Value;

                    // With no caption entries recorded, no band is looked up.
                    if (_bandsText.Count > 0)
                    {
                        var entity = (band.Tag as Tuple<int, Tuple<int, object>>).Item1;
                        if (_bandsText[entity] != null)
                        {
                            if (!_customTextBand)
                            {
                                _bandsText[entity].RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue((fim - inicio) / 2 + inicio), -50);
                            }
                            else
                            {
                                _bandsText[entity].RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue((fim - inicio) / 2 + inicio) - 24, offsetBandTextY);
                            }
                            Items.Children.Add(_bandsText[entity]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies this chart into another control through a template stream that includes data,
        /// then drops the copied tools, rebuilds the tag map by series position, removes Gantt
        /// series and relinks vertical axes. Bands and cursors are not carried over; the CloneBand…
        /// methods copy bands separately.
        /// </summary>
        public void CloneChart(ref TeeChartUserControl teeChartUserControl)
        {
            teeChartUserControl.Chart.AutoRepaint = true;
            var stream = new MemoryStream();
            Chart.Export.Template.IncludeData = true;
            Chart.Export.Template.Save(stream);
            stream.Position = 0;
            teeChartUserControl.Chart.Import.Template.Load(stream);
            // Imported tools are cleared, so the target gets its bands and cursor tools only from
            // later calls.
            teeChartUserControl.Chart.Tools.Clear();

            var clonedSeries = new Dictionary<int, Series>();
            // Each tag maps to the series at the same position in the copy; tags whose position is
            // out of range in the copy are left out.
            foreach (var pair in Series)
            {
                var seriesIndex = Chart.Series.IndexOf(pair.Value);
                if (seriesIndex >= 0 && seriesIndex < teeChartUserControl.Chart.Series.Count)
                {
                    clonedSeries.Add(pair.Key, teeChartUserControl.Chart.Series[seriesIndex]);
                }
            }

            teeChartUserControl.RemoveGanttSeries();
            // Relinking compares each source series with the source's standard axes and assigns
            // the target's own axis of the same kind.
            teeChartUserControl.CloneCustomVertAxesSeries(Chart);
            teeChartUserControl.Series = clonedSeries;
        }


        /// <summary>
        /// Collects the Gantts first and removes them afterwards, since removing inside the first
        /// loop would change the collection being enumerated.
        /// </summary>
        private void RemoveGanttSeries()
        {
            var gantts = new List<Gantt>();
            foreach (var serie in Chart.Series)
            {
                if (serie is Gantt)
                {
                    gantts.Add(serie as Gantt);
                }
            }

            foreach (var gantt in gantts)
            {
                Chart.Series.Remove(gantt);
            }
        }
        
        /// <summary>
        /// Copies this chart's bands onto another control by tag: baseline and recovery in the
        /// given colours, tag 15 in black at transparency 100, and tag 1, the ArtefactsTag value,
        /// in black at 50. Every copy is resizable at both ends and has no text; other tags are
        /// skipped.
        /// </summary>
        public void CloneBandWithPhase(TeeChartUserControl teeChartUserControl, Color colorBaseLine, Color colorPostWalk)
        {
            var bands = GetBands();

            foreach (var band in bands)
            {
                if (band.Item1.Item1 == BaselineTag)
                {
                    teeChartUserControl.AddBand(band.Item1,new Tuple<bool,bool>(true,true), band.Item2, band.Item3, colorBaseLine, colorBaseLine, 1, null, 50);
                }
                if (band.Item1.Item1 == 15)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, Color.FromRgb(0,0,0), Color.FromRgb(0, 0, 0), 1, null, 100); 
                }
                if (band.Item1.Item1 == RecoveryTag)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, colorPostWalk, colorPostWalk, 1, null, 50);
                }
                if (band.Item1.Item1 == 1)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, Color.FromRgb(0,0,0), Color.FromRgb(0, 0, 0), 1, null, 50);
                }

            }
        }

        /// <summary>
        /// Same as CloneBandWithPhase but copies desaturation bands in their own colour instead of
        /// tag 1 bands.
        /// </summary>
        public void CloneBandPhase6MWT(TeeChartUserControl teeChartUserControl, Color colorBaseLine, Color colorPostWalk, Color colorDesaturation)
        {
            var bands = GetBands();

            foreach (var band in bands)
            {
                if (band.Item1.Item1 == BaselineTag)
                {
                    teeChartUserControl.AddBand(band.Item1,new Tuple<bool,bool>(true,true), band.Item2, band.Item3, colorBaseLine, colorBaseLine, 1, null, 50);
                }
                if (band.Item1.Item1 == 15)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, Color.FromRgb(0,0,0), Color.FromRgb(0, 0, 0), 1, null, 100); 
                }
                if (band.Item1.Item1 == RecoveryTag)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, colorPostWalk, colorPostWalk, 1, null, 50);
                }
                if (band.Item1.Item1 == DesaturationTag)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, colorDesaturation, colorDesaturation, 1, null, 50);
                }
            }
        }

        /// <summary>
        /// Copies desaturation bands and the four phase bands, tags 10 rest, 11 exercise, 12 awake
        /// and 13 sleep as ChangeBandTag assigns them, in the given colours.
        /// </summary>
        public void CloneBandPhaseSleep(TeeChartUserControl teeChartUserControl, Color colorRest, Color colorExercise, Color colorAwake, Color colorSleep, Color colorDesaturation)
        {
            var bands = GetBands();

            foreach (var band in bands)
            {
                if (band.Item1.Item1 == DesaturationTag)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, colorDesaturation, colorDesaturation, 1, null, 50);
                }
                if (band.Item1.Item1 == 10)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, colorRest, colorRest, 1, null, 50);
                }
                if (band.Item1.Item1 == 11)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, colorExercise, colorExercise, 1, null, 50);
                }
                if (band.Item1.Item1 == 12)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, colorAwake, colorAwake, 1, null, 50);
                }
                if (band.Item1.Item1 == 13)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, colorSleep, colorSleep, 1, null, 50);
                }
            }
        }

        /// <summary>
        /// Copies desaturation bands in the given colour and tag 1 bands in black.
        /// </summary>
        public void CloneBandArtefacts(TeeChartUserControl teeChartUserControl, Color color)
        {
            var bands = GetBands();

            foreach (var band in bands)
            {
                if (band.Item1.Item1 == DesaturationTag)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, color, color, 1, null, 50);
                }
                if (band.Item1.Item1 == 1)
                {
                    teeChartUserControl.AddBand(band.Item1, new Tuple<bool, bool>(true, true), band.Item2, band.Item3, Color.FromRgb(0,0,0), Color.FromRgb(0,0,0), 1, null, 50);

                }
            }
        }


        /// <summary>
        /// For each series position, points this chart's series at its own axis object of the same
        /// kind the source series uses; positions must line up between the two charts.
        /// </summary>
        public void CloneCustomVertAxesSeries(TChart chart)
        {
            for (var i = 0; i < Chart.Series.Count; i++)
            {
                if (chart.Series[i].CustomVertAxis == chart.Axes.Bottom)
                {
                    Chart.Series[i].CustomVertAxis = Chart.Axes.Bottom;
                }

                if (chart.Series[i].CustomVertAxis == chart.Axes.Top)
                {
                    Chart.Series[i].CustomVertAxis = Chart.Axes.Top;
                }

                if (chart.Series[i].CustomVertAxis == chart.Axes.Right)
                {
                    Chart.Series[i].CustomVertAxis = Chart.Axes.Right;
                }

                if (chart.Series[i].CustomVertAxis == chart.Axes.Left)
                {
                    Chart.Series[i].CustomVertAxis = Chart.Axes.Left;
                }
            }
        }

        /// <summary>
        /// Ignores changes with no snapped point or no subscriber; otherwise moves InfoBlock to the
        /// snapped point's pixel position and the overlay cursor to its pixel X, then reports the
        /// snap index.
        /// </summary>
        private void OnCursorChange(object sender, CursorChangeEventArgs e)
        {
            if (CursorChange != null && e.SnapPoint >= 0)
            {
                InfoBlock.RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(e.XValue), Chart.Axes.Left.CalcYPosValue(e.YValue));
                Cursor.RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(e.XValue), 0);
                CursorChange(e.SnapPoint, null);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            ChartMouseMove?.Invoke(sender, e);
        }

        /// <summary>
        /// Repaint stays on while a band line moves, so the band redraws with the mouse.
        /// </summary>
        private void OnBandDrag(object sender, EventArgs e)
        {
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Fires when the start line's drag finishes; repaint is switched off afterwards.
        /// </summary>
        private void OnBandDragStart(object sender)
        {
            BandDragStart(this, null);
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Fires when the end line's drag finishes, then repositions the band captions for the new
        /// edges.
        /// </summary>
        private void OnBandDragEnd(object sender)
        {
            BandDragEnd(this, null);
            BandText();
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Retargets the cursor tool to the hovered series so snapping reads its points.
        /// </summary>
        private void OnSeriesMouseEnter(object sender, EventArgs e)
        {
            if (_showInfo)
            {
                InfoBlock.Visibility = Visibility.Visible;
                _cursorTool.Series = sender as Series;
            }
        }

        /// <summary>
        /// Hides the info block even when _showInfo is off.
        /// </summary>
        private void OnSeriesMouseLeave(object sender, EventArgs e)
        {
            InfoBlock.Visibility = Visibility.Collapsed;
        }

        private void ClickChart(object sender, MouseEventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }

        private void DoubleClickChart(object sender, MouseEventArgs e)
        {
            ChartDoubleClick?.Invoke(this, e);
        }

        private void MouseWheelChart(object sender, MouseWheelEventArgs e)
        {
            ChartMouseWheel?.Invoke(sender,e);

        }

        /// <summary>
        /// Series clicks also raise Click, then SeriesClick.
        /// </summary>
        private void ClickChartSeries(object sender, Series s, int valueIndex, MouseEventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }

            SeriesClick?.Invoke(sender, s, valueIndex, e);
        }

        /// <summary>
        /// Sets the offset used by the next SetZoomAndGetIntervalDates call without moving the
        /// window.
        /// </summary>
        public void SetSliderValue(int value)
        {
            _sliderValue = value;
        }

        /// <summary>
        /// Turns on 6MWT edge dragging; the handlers share _allowDrag and _beginDrag with the other
        /// band modes, so only one mode should be on at a time. UnSetBandPhase6MWTResizable removes
        /// the same handlers.
        /// </summary>
        public void SetBandPhase6MWTResizable()
        {
            Chart.MouseUp += ChartBand_MouseUp;
            Chart.MouseMove += ChartBand_MouseMove;
            Chart.ClickBackground += ChartBand_ClickBackground;
        }

        public void UnSetBandPhase6MWTResizable()
        {
            Chart.MouseUp -= ChartBand_MouseUp;
            Chart.MouseMove -= ChartBand_MouseMove;
            Chart.ClickBackground -= ChartBand_ClickBackground;
        }

        /// <summary>
        /// Stores the menu texts and turns on sleep-phase editing: double-click adds or removes a
        /// phase band, right-click changes or deletes one, and hover, background click and drag
        /// resize an edge.
        /// </summary>
        public void SetBandPhaseSleepResizable(string delete, string cancel, string rest, string exercise, string awake, string sleep)
        {
            _deleteResources = delete;
            _cancelResources = cancel;
            _restResources = rest;
            _exerciseResources = exercise;
            _awakeResources = awake;
            _sleepResources = sleep;

            Chart.MouseUp += ChartBandPhaseSleep_MouseUp;
            Chart.MouseMove += ChartBandPhaseSleep_MouseMove;
            Chart.ClickBackground += ChartBand_ClickBackground;
            Chart.MouseDoubleClick += ChartBandPhaseSleep_MouseDoubleClick;
        }

        public void UnSetBandPhaseSleepResizable()
        {
            Chart.MouseUp -= ChartBandPhaseSleep_MouseUp;
            Chart.MouseMove -= ChartBandPhaseSleep_MouseMove;
            Chart.ClickBackground -= ChartBand_ClickBackground;
            Chart.MouseDoubleClick -= ChartBandPhaseSleep_MouseDoubleClick;
        }

        /// <summary>
        /// A double-click inside a phase band removes it at once; elsewhere it computes a span for
        /// a new band and opens a menu whose items add a rest, exercise, awake or sleep band over
        /// that span. The Cancel item has no handler.
        /// </summary>
        private void ChartBandPhaseSleep_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var mainTChart = sender as TChart;
            Point position = e.GetPosition(mainTChart);
            double mousePosition = CalcXValueFromMouse(position.X);

            // Chek if exist start date and date
            var bands = GetPhaseBands();

            // The linear search is used here because a double-click needs the band's interior, not
            // an edge.
            var item = GetBandInCursor(bands, mousePosition);

            if (item.Item1 != -1)
            {
                // Remove existing band
                RemoveBand(item.Item1, item.Item2);
            }
            else
            {
                // Add new band
                var limits = GetLimitsForNewBandByPosition(mousePosition);
                // Kept in fields because the menu item handlers run later and cannot see these
                // locals.
                _newPhaseBandStartAdd = limits.Item1;
                _newPhaseBandEndAdd = limits.Item2;

                var contextMenu = new ContextMenu();

                var mnuCancel = new MenuItem
                {
                    Header = _cancelResources
                };

                var mnuRest = new MenuItem
                {
                    Header = _restResources
                };
                mnuRest.Click += AddBandPhaseRest_Click;

                var mnuExercise = new MenuItem
                {
                    Header = _exerciseResources
                };
                mnuExercise.Click += AddBandPhaseExercise_Click;

                var mnuAwake = new MenuItem
                {
                    Header = _awakeResources
                };
                mnuAwake.Click += AddBandPhaseAwake_Click;

                var mnuSleep = new MenuItem
                {
                    Header = _sleepResources
                };
                mnuSleep.Click += AddBandPhaseSleep_Click;

                contextMenu.Items.Add(mnuCancel);
                contextMenu.Items.Add(mnuRest);
                contextMenu.Items.Add(mnuExercise);
                contextMenu.Items.Add(mnuAwake);
                contextMenu.Items.Add(mnuSleep);
                
                // Assigning the chart's context menu and opening it shows the menu at once; the
                // mouse-up handler closes and clears it later.
                Chart.ContextMenu = contextMenu;
                Chart.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Adds a rest band (tag 10) over the span from the last double-click; the handlers in this
        /// group use tags 10 to 13, the values GetPhaseBands and ChangeBandTag work with.
        /// </summary>
        private void AddBandPhaseRest_Click(object sender, RoutedEventArgs e)
        {
            AddBand(new Tuple<int, object>(10, null), new Tuple<bool,bool>(false,false), _newPhaseBandStartAdd, _newPhaseBandEndAdd, Color.FromRgb(0, 250, 250), Color.FromRgb(0, 250, 250), 1, "", 50);
        }

        private void AddBandPhaseExercise_Click(object sender, RoutedEventArgs e)
        {
            AddBand(new Tuple<int, object>(11, null), new Tuple<bool, bool>(false, false), _newPhaseBandStartAdd, _newPhaseBandEndAdd, Color.FromRgb(250, 170, 50), Color.FromRgb(250, 170, 50), 1, "", 50);
        }
        private void AddBandPhaseAwake_Click(object sender, RoutedEventArgs e)
        {
            AddBand(new Tuple<int, object>(12, null), new Tuple<bool, bool>(false, false), _newPhaseBandStartAdd, _newPhaseBandEndAdd, Color.FromRgb(50, 255, 0), Color.FromRgb(50, 255, 0), 1, "", 50);
        }

        private void AddBandPhaseSleep_Click(object sender, RoutedEventArgs e)
        {
            AddBand(new Tuple<int, object>(13, null), new Tuple<bool, bool>(false, false), _newPhaseBandStartAdd, _newPhaseBandEndAdd, Color.FromRgb(255, 0, 0), Color.FromRgb(255, 0, 0), 1, "", 50);
        }

        /// <summary>
        /// Removes the first band with this tag and entity from both Chart.Tools and _bands.
        /// </summary>
        private void RemoveBand(int tag, int entity)
        {
            Chart.AutoRepaint = true;
            foreach (var item in Chart.Tools)
            {
                if (item is ColorBand band)
                {
                    var tuple = band.Tag as Tuple<int, Tuple<int, object>>;

                    if (tuple.Item2.Item1 == tag && tuple.Item1 == entity)
                    {
                        Chart.Tools.Remove(band);
                        _bands.Remove(band);
                        // Leaving at once avoids continuing an enumeration over the collection
                        // that was just changed.
                        break;
                    }
                }
            }
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Lists artefact bands as (tag, entity) pairs with start and end, sorted by start for the
        /// binary search.
        /// </summary>
        private List<Tuple<Tuple<int, object>, double, double>> GetArtefactsBands()
        {
            var bands = new List<Tuple<Tuple<int, object>, double, double>>();

            foreach (var tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;

                    // Get band values
                    var inicio = band.Start;
                    var fim = band.End;

                    // store band
                    var bandTag = band.Tag as Tuple<int, Tuple<int, object>>;
                    var tag = bandTag.Item2;
                    if (tag.Item1 == ArtefactsTag)
                    {
                        var newBand = new Tuple<Tuple<int, object>, double, double>(new Tuple<int, object>(tag.Item1, bandTag.Item1), inicio, fim);
                        bands.Add(newBand);
                    }
                }
            }

            bands = bands.OrderBy(x => x.Item2).ToArray().ToList();

            return bands;
        }

        /// <summary>
        /// Lists rest, exercise, awake and sleep bands (tags 10 to 13) the same way, sorted by
        /// start.
        /// </summary>
        private List<Tuple<Tuple<int, object>, double, double>> GetPhaseBands()
        {
            var bands = new List<Tuple<Tuple<int, object>, double, double>>();

            foreach (var tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;

                    // Get band values
                    var inicio = band.Start;
                    var fim = band.End;

                    // store band
                    var bandTag = band.Tag as Tuple<int, Tuple<int, object>>;
                    var tag = bandTag.Item2;
                    if (tag.Item1 == 10 || tag.Item1 == 11 || tag.Item1 == 12 || tag.Item1 == 13)
                    {
                        var newBand = new Tuple<Tuple<int, object>, double, double>(new Tuple<int, object>(tag.Item1, bandTag.Item1), inicio, fim);
                        bands.Add(newBand);
                    }
                }
            }

            bands = bands.OrderBy(x => x.Item2).ToArray().ToList();

            return bands;
        }
                

        /// <summary>
        /// Binary search over bands sorted by start for one whose start or end lies within the
        /// tolerance of key; returns (tag, entity) with a start or end flag, or (-1, 0) when none
        /// matches. Only the edges count. The scale is 10000, or 1000 when the first series spans
        /// more than 0.1 X units; with OLE Automation dates that is a window of about 8.6 seconds,
        /// or 86 seconds once the data spans more than 2.4 hours.
        /// </summary>
        private Tuple<Tuple<int, int>, Tuple<bool, bool>> SearchBandArtefactsWithCursor(List<Tuple<Tuple<int, object>, double, double>> listBand, double key, int min, int max)
        {
            double rangeGrafico = Chart.Series[0].XValues.Range;
            var fixDeltaCalc = 10000;
            if (rangeGrafico * 100 > 10)
            {
                fixDeltaCalc = 1000;
            }

            var keyAux = key * fixDeltaCalc;

            // An empty list is passed with max -1, so it ends here without indexing.
            if (min > max) // key not there
            {
                return new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(-1, 0), new Tuple<bool, bool>(false, false));
            }

            var mid = (min + max) / 2;

            var valueBandStart = listBand[mid].Item2 * fixDeltaCalc;
            if (valueBandStart - tolerance < keyAux && valueBandStart + tolerance > keyAux) //if key is in the band start
            {
                return new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(listBand[mid].Item1.Item1, (int)listBand[mid].Item1.Item2), new Tuple<bool, bool>(true, false));
            }

            var valueBandEnd = listBand[mid].Item3 * fixDeltaCalc;
            if (valueBandEnd - tolerance < keyAux && valueBandEnd + tolerance > keyAux) //if key is in the band end
            {
                return new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(listBand[mid].Item1.Item1, (int)listBand[mid].Item1.Item2), new Tuple<bool, bool>(false, true));
            }

            // The search goes left only when key is before this band's start; keys between start
            // and end go right.
            if (key < listBand[mid].Item2)
            {
                return SearchBandArtefactsWithCursor(listBand, key, min, mid - 1);
            }
            else
            {
                return SearchBandArtefactsWithCursor(listBand, key, mid + 1, max);
            }
        }

        /// <summary>
        /// Same search as SearchBandArtefactsWithCursor, used for phase bands.
        /// </summary>
        private Tuple<Tuple<int, int>, Tuple<bool, bool>> SearchBandPhasesWithCursor(
            List<Tuple<Tuple<int, object>, double, double>> listBand, double key, int min, int max)
        {
            var rangeGrafico = Chart.Series[0].XValues.Range;
            var fixDeltaCalc = 10000;
            if (rangeGrafico * 100 > 10)
            {
                fixDeltaCalc = 1000;
            }

            var keyAux = key * fixDeltaCalc;

            if (min > max) // key not there
            {
                return new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(-1, 0),
                    new Tuple<bool, bool>(false, false));
            }

            var mid = (min + max) / 2;

            var valueBandStart = listBand[mid].Item2 * fixDeltaCalc;
            if (valueBandStart - tolerance < keyAux && valueBandStart + tolerance > keyAux)
                //if key is in the band start
            {
                return new Tuple<Tuple<int, int>, Tuple<bool, bool>>(
                    new Tuple<int, int>(listBand[mid].Item1.Item1, (int)listBand[mid].Item1.Item2),
                    new Tuple<bool, bool>(true, false));
            }

            var valueBandEnd = listBand[mid].Item3 * fixDeltaCalc;
            if (valueBandEnd - tolerance < keyAux && valueBandEnd + tolerance > keyAux) //if key is in the band end
            {
                return new Tuple<Tuple<int, int>, Tuple<bool, bool>>(
                    new Tuple<int, int>(listBand[mid].Item1.Item1, (int)listBand[mid].Item1.Item2),
                    new Tuple<bool, bool>(false, true));
            }

            if (key < listBand[mid].Item2)
            {
                return SearchBandPhasesWithCursor(listBand, key, min, mid - 1);
            }
            else
            {
                return SearchBandPhasesWithCursor(listBand, key, mid + 1, max);
            }
        }


        /// <summary>
        /// Scans bands in order and returns the (tag, entity) of the first whose closed range
        /// contains key, so a band from 10 to 20 matches 10, 15 and 20; otherwise (-1, 0).
        /// </summary>
        private Tuple<int, int> GetBandInCursor(List<Tuple<Tuple<int, object>, double, double>> listBand, double key, int index = 0)
        {
            if (index == listBand.Count())
            {
                return new Tuple<int, int>(-1, 0);
            }

            if (listBand[index].Item2 <= key && key <= listBand[index].Item3)
            {
                return new Tuple<int, int>(listBand[index].Item1.Item1, (int)listBand[index].Item1.Item2);
            }

            return GetBandInCursor(listBand, key, index + 1);
        }

        /// <summary>
        /// Edge search for the 6MWT mode with a fixed scale of 10000; it returns only the tag with
        /// the edge flags, so bands are told apart by tag rather than entity.
        /// </summary>
        private Tuple<int, Tuple<bool, bool>> SearchBandWithCursor(List<Tuple<Tuple<int, object>, double, double>> listBand, double key, int min, int max)
        {
            var keyAux = key * 10000;

            if (min > max) // key not there
            {
                return new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
            }

            var mid = (min + max) / 2;

            var valueBandStart = listBand[mid].Item2 * 10000;
            if (valueBandStart - tolerance < keyAux && valueBandStart + tolerance > keyAux) //if key is in the band start
            {
                return new Tuple<int, Tuple<bool, bool>>(listBand[mid].Item1.Item1, new Tuple<bool, bool>(true, false));
            }

            var valueBandEnd = listBand[mid].Item3 * 10000;
            if (valueBandEnd - tolerance < keyAux && valueBandEnd + tolerance > keyAux) //if key is in the band end
            {
                return new Tuple<int, Tuple<bool, bool>>(listBand[mid].Item1.Item1, new Tuple<bool, bool>(false, true));
            }

            if (key < listBand[mid].Item2)
            {
                return SearchBandWithCursor(listBand, key, min, mid - 1);
            }
            else
            {
                return SearchBandWithCursor(listBand, key, mid + 1, max);
            }
        }

        /// <summary>
        /// Edge search over Gantt bars sorted by start; unlike the band searches, it steers by the
        /// bar's end, going left when key is before the end.
        /// </summary>
        private Tuple<int, Tuple<bool, bool>> SearchGanttWithCursor(List<Tuple<int, Tuple<double, double>>> listGantt, double key, int min, int max)
        {
            var keyAux = key * 10000;

            if (min > max) // key not there
            {
                return new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
            }

            var mid = (min + max) / 2;

            var valueGanttStart = listGantt[mid].Item2.Item1 * 10000;
            if (valueGanttStart - tolerance < keyAux && valueGanttStart + tolerance > keyAux) //if key is in the band start
            {
                return new Tuple<int, Tuple<bool, bool>>(listGantt[mid].Item1, new Tuple<bool, bool>(true, false));
            }

            var valueGanttEnd = listGantt[mid].Item2.Item2 * 10000;
            if (valueGanttEnd - tolerance < keyAux && valueGanttEnd + tolerance > keyAux) //if key is in the band end
            {
                return new Tuple<int, Tuple<bool, bool>>(listGantt[mid].Item1, new Tuple<bool, bool>(false, true));
            }

            if (key < listGantt[mid].Item2.Item2)
            {
                return SearchGanttWithCursor(listGantt, key, min, mid - 1);
            }
            else
            {
                return SearchGanttWithCursor(listGantt, key, mid + 1, max);
            }
        }

        /// <summary>
        /// A background click while an edge is hovered starts the drag; mouse-up ends it.
        /// </summary>
        private void ChartBand_ClickBackground(object sender, MouseEventArgs e)
        {
            if (_allowDrag)
            {
                _beginDrag = true;
            }
        }
        
        /// <summary>
        /// Finds the band with this tag and entity and moves the flagged edge to NewValue, writing
        /// through the tool's index in Chart.Tools; the start flag wins if both are set.
        /// </summary>
        private void SetBandArtefactValue(Tuple<Tuple<int, int>, Tuple<bool, bool>> ArtefactsTag, double NewValue)
        {
            var toolIndex = 0;
            foreach (var item in Chart.Tools)
            {
                if (item is ColorBand)
                {
                    var bandAux = item as ColorBand;
                    var tag = bandAux.Tag as Tuple<int, Tuple<int, object>>;

                    if (tag.Item2.Item1 == ArtefactsTag.Item1.Item1 && tag.Item1 == ArtefactsTag.Item1.Item2)
                    {
                        if (ArtefactsTag.Item2.Item1)  // Start
                        {
                            (Chart.Tools[toolIndex] as ColorBand).Start = NewValue;
                            break;
                        }
                        if (ArtefactsTag.Item2.Item2)  // Finish
                        {
                            (Chart.Tools[toolIndex] as ColorBand).End = NewValue;
                            break;
                        }
                    }
                }

                toolIndex++;
            }
        }
        
        /// <summary>
        /// Same as SetBandArtefactValue, used for sleep-phase bands.
        /// </summary>
        private void SetBandPhaseValue(Tuple<Tuple<int, int>, Tuple<bool, bool>> artefactsTag, double newValue)
        {
            var counter = 0;
            foreach (var item in Chart.Tools)
            {
                if (item is ColorBand bandAux)
                {
                    var tag = bandAux.Tag as Tuple<int, Tuple<int, object>>;

                    if (tag.Item2.Item1 == artefactsTag.Item1.Item1 && tag.Item1 == artefactsTag.Item1.Item2)
                    {
                        if (artefactsTag.Item2.Item1)  // Start
                        {
                            (Chart.Tools[counter] as ColorBand).Start = newValue;
                            break;
                        }
                        if (artefactsTag.Item2.Item2)  // Finish
                        {
                            (Chart.Tools[counter] as ColorBand).End = newValue;
                            break;
                        }
                    }
                }

                counter++;
            }
        }

        /// <summary>
        /// Moves the flagged edge of the first band whose tag matches, ignoring entity; it serves
        /// the 6MWT bands and the text bands laid over Gantt bars, which share the Gantt's tag.
        /// </summary>
        private void SetBandValue(Tuple<int, Tuple<bool, bool>> phaseTag, double newValue)
        {
            var counter = 0;
            foreach (var item in Chart.Tools)
            {
                if (item is ColorBand bandAux)
                {
                    var tag = bandAux.Tag as Tuple<int, Tuple<int, object>>;

                    if (tag.Item2.Item1 == phaseTag.Item1)
                    {
                        if (phaseTag.Item2.Item1) // Start
                        {
                            (Chart.Tools[counter] as ColorBand).Start = newValue;
                            break;
                        }
                        if (phaseTag.Item2.Item2) // Finish
                        {
                            (Chart.Tools[counter] as ColorBand).End = newValue;
                            break;
                        }
                    }
                }

                counter++;
            }
        }

        /// <summary>
        /// During a drag, moves the chosen edge to the mouse X within the limits; otherwise checks
        /// whether the mouse is on a draggable edge and arms the drag. Only the baseline band's end
        /// and the recovery band's start can be dragged. Each is kept 5 samples inside its
        /// neighbours: the baseline end between 5 samples after the baseline start and 5 before the
        /// recovery start, the recovery start between 5 after the baseline end and 5 before the
        /// recovery end.
        /// </summary>
        private void ChartBand_MouseMove(object sender, MouseEventArgs e)
        {
            var mainTChart = sender as TChart;
            Point position = e.GetPosition(mainTChart);
            double mousePosition = CalcXValueFromMouse(position.X);

            if (_beginDrag)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;

                // Moves outside the limits are ignored, leaving the edge at its last accepted
                // position.
                if (mousePosition >= _limitDragMin && mousePosition <= _limitDragMax)
                {
                    SetBandValue(_phaseDrag, mousePosition);
                }
            }
            else
            {
                var listBand = GetBands();
                // GetBands returns bands in tool order, and the binary search takes that order as
                // sorted by start.
                var bandSelectedToBeDragged = SearchBandWithCursor(listBand, mousePosition, 0, _bands.Count - 1);

                if (bandSelectedToBeDragged.Item1 != -1)
                {
                    if (bandSelectedToBeDragged.Item1 == BaselineTag && bandSelectedToBeDragged.Item2.Item2)
                    {
                        Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                        Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;
                        _allowDrag = true;
                        Chart.AutoRepaint = false;
                        _phaseDrag = bandSelectedToBeDragged;
                        // With X equal to the sample index, a baseline from 10 to 40 and a
                        // recovery band from 60 to 100 give limits of 15 and 55.
                        _limitDragMin = GetSeriesValueLimitX(GetMinBand(bandSelectedToBeDragged.Item1), 5);
                        _limitDragMax = GetSeriesValueLimitX(GetMinBand(RecoveryTag), -5);

                    }
                    else if (bandSelectedToBeDragged.Item1 == RecoveryTag && bandSelectedToBeDragged.Item2.Item1)
                    {
                        Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                        Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;
                        _allowDrag = true;
                        Chart.AutoRepaint = false;
                        _phaseDrag = bandSelectedToBeDragged;
                        // With the same bands, the recovery start may move between 45 and 95.
                        _limitDragMin = GetSeriesValueLimitX(GetMaxBand(BaselineTag), 5);
                        _limitDragMax = GetSeriesValueLimitX(GetMaxBand(bandSelectedToBeDragged.Item1), -5);
                    }
                    else
                    {
                        _allowDrag = false;
                        Chart.AutoRepaint = true;
                        _phaseDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
                    }
                }
                else
                {
                    _allowDrag = false;
                    Chart.AutoRepaint = true;
                    _phaseDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
                }
            }
        }
        
        /// <summary>
        /// Checks whether moving an edge of the given band to positionValue would cross another
        /// band, using the band's start as reference. A band ending before that start lies to the
        /// left and positionValue must stay at or after its end; any other band counts as right and
        /// positionValue must stay at or before its start. With the dragged band 10 to 20 and
        /// others at 2 to 8 and 25 to 30, 7 and 26 overlap and 15 does not.
        /// </summary>
        private bool ValueOverlapsOtherBand(Tuple<Tuple<int, int>, Tuple<bool, bool>> artefactsTag, double positionValue)
        {
            var counter = 0;
            double anotherBandValue = 0;

            //Find the current band
            foreach (var item in Chart.Tools)
            {
                if (item is ColorBand bandAux)
                {
                    var tag = bandAux.Tag as Tuple<int, Tuple<int, object>>;

                    if (tag.Item2.Item1 == artefactsTag.Item1.Item1 && tag.Item1 == artefactsTag.Item1.Item2)
                    {
                        anotherBandValue = (Chart.Tools[counter] as ColorBand).Start; //any value
                        break;
                    }
                }

                counter++;
            }

            //Find the new position value on others bands, trying to avoid overlpas
            for (int currentBand = 0; currentBand < Chart.Tools.Count; currentBand++)
            {
                // counter holds the dragged band's index in Chart.Tools, so that band is skipped;
                // tools that are not ColorBands give null and are ignored.
                if (currentBand != counter)
                {
                    var newBandValue = Chart.Tools[currentBand] as ColorBand;

                    if (newBandValue != null)
                    {
                        bool leftMouseMove = newBandValue.End < anotherBandValue;

                        if (leftMouseMove && positionValue < newBandValue.End) return true;
                        if (!leftMouseMove && positionValue > newBandValue.Start) return true;

                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sleep-phase counterpart of ChartBand_MouseMove: any edge of any phase band can be
        /// dragged within the first series' X range, as long as it does not cross another band.
        /// </summary>
        private void ChartBandPhaseSleep_MouseMove(object sender, MouseEventArgs e)
        {
            var mainTChart = sender as TChart;
            Point position = e.GetPosition(mainTChart);
            double mousePosition = CalcXValueFromMouse(position.X);

            if (_beginDrag)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;

                // A move outside the range or across another band is dropped, and the edge stays
                // where it was.
                if (mousePosition >= _limitDragMin &&
                    mousePosition <= _limitDragMax &&
                    !ValueOverlapsOtherBand(_sleepPhaseDrag, mousePosition))
                {
                    SetBandPhaseValue(_sleepPhaseDrag, mousePosition);
                }
            }
            else
            {
                var listBand = GetPhaseBands();
                var bandSelectedToBeDragged = SearchBandPhasesWithCursor(listBand, mousePosition, 0, listBand.Count - 1);

                if (bandSelectedToBeDragged.Item1.Item1 != -1)
                {
                    // Both limits resolve to the first and last X of the series, since
                    // GetSeriesValueLimitX with offset 0 returns the matching sample itself.
                    int count = Chart.Series[0].XValues.Value.Length;
                    _limitDragMin = GetSeriesValueLimitX(Chart.Series[0].XValues.Value[0], 0);
                    _limitDragMax = GetSeriesValueLimitX(Chart.Series[0].XValues.Value[count - 1], 0);

                    Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                    Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;
                    _allowDrag = true;
                    Chart.AutoRepaint = false;
                    _sleepPhaseDrag = bandSelectedToBeDragged;
                }
                else
                {
                    Chart.Cursor = System.Windows.Input.Cursors.Arrow;
                    Cursor.Cursor = System.Windows.Input.Cursors.Arrow;
                    _allowDrag = false;
                    Chart.AutoRepaint = true;
                    _sleepPhaseDrag = new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(0, 0), new Tuple<bool, bool>(false, false));
                }
            }
        }

        /// <summary>
        /// Returns the start of the first band with tagKey, or of the band with that tag and entity
        /// when entityCounter is given; 0 when none matches.
        /// </summary>
        private double GetMinBand(int tagKey, int entityCounter = -1)
        {
            foreach (var tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;

                    var bandTag = band.Tag as Tuple<int, Tuple<int, object>>;
                    var tag = bandTag.Item2;
                    if (tag.Item1 == tagKey && entityCounter == -1)
                    {
                        return band.Start;
                    }
                    if (tag.Item1 == tagKey && bandTag.Item1 == entityCounter)
                    {
                        return band.Start;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// End counterpart of GetMinBand, with the same matching and the same 0 fallback.
        /// </summary>
        private double GetMaxBand(int tagKey, int entityCounter = -1)
        {
            foreach (var tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;

                    var bandTag = band.Tag as Tuple<int, Tuple<int, object>>;
                    var tag = bandTag.Item2;
                    if (tag.Item1 == tagKey && entityCounter == -1)
                    {
                        return band.End;
                    }
                    if (tag.Item1 == tagKey && bandTag.Item1 == entityCounter)
                    {
                        return band.End;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns a span of about 2.5 percent of the samples on each side of the first sample at
        /// or after value, pushed inward near the ends so it keeps about the same width. With 4000
        /// samples, count is 100: a match at index 1000 gives X[900] to X[1100], and one at index
        /// 50 gives X[50] to X[250]. Returns (0, 0) when no sample reaches value; below 40 samples
        /// count is 0 and the span shrinks to one point.
        /// </summary>
        private Tuple<double, double> GetSeriesValueRange(double value, int indexSeries = 0)
        {
            var count = GetLimitBasedOnDuration();
            var index = 0;
            var min = 0.0;
            var max = 0.0;
            foreach (var item in Chart.Series[indexSeries].XValues.Value)
            {
                if (value <= item)
                {
                    // Middle case: there are enough samples on both sides, so the span is centred
                    // on the match.
                    if (index > count - 1 && index < Chart.Series[indexSeries].XValues.Value.Count() - count)
                    {
                        min = Chart.Series[indexSeries].XValues.Value[index - count];
                        max = Chart.Series[indexSeries].XValues.Value[index + count];
                        break;
                    }
                    else if (index < count)
                    {
                        min = Chart.Series[indexSeries].XValues.Value[index];
                        max = Chart.Series[indexSeries].XValues.Value[index + count * 2];
                        break;
                    }
                    else if (index > Chart.Series[indexSeries].XValues.Value.Count() - count)
                    {
                        min = Chart.Series[indexSeries].XValues.Value[index - count * 2];
                        max = Chart.Series[indexSeries].XValues.Value[index];
                        break;
                    }
                }
                index++;
            }

            return new Tuple<double, double>(min, max);
        }

        /// <summary>
        /// Proposes a new band 5 percent of the visible bottom range wide, centred on position and
        /// squeezed into the gap between the nearest bands around it. With an axis of 0 to 100 and
        /// position 50 it proposes 47.5 to 52.5; a band ending at 49 moves it to 49 to 54, and a
        /// band starting at 53 then cuts the end to 53.
        /// </summary>
        private (double start, double end) GetLimitsForNewBandByPosition(double position, int seriesIndex = 0)
        {
            // Defini max and min of axe
            double minAxe = Chart.Axes.Bottom.Minimum;
            double maxAxe = Chart.Axes.Bottom.Maximum;

            // defini width of band
            var deltaBand = (maxAxe - minAxe) * 0.05;

            // Define start and end of band
            var start = position - deltaBand / 2;
            var end = position + deltaBand / 2;

            double minimumValueBetweenBands = minAxe;
            double maximumValueBetweenBands = maxAxe;

            for (int i = 0; i < Chart.Tools.Count; i++)
            {
                var band = Chart.Tools[i] as ColorBand;
                if (band != null)
                {
                    //Find minimum and maximum value between the bands
                    if (band.End < position && band.End > minimumValueBetweenBands)
                        minimumValueBetweenBands = band.End;
                    // Tracks the closest band end left of position and the closest band start
                    // right of it, starting from the axis edges.
                    if (band.Start > position && band.Start < maximumValueBetweenBands)
                        maximumValueBetweenBands = band.Start;
                }
            }

            //Normalization to limites not existing BACKGROUND
            if (start < minimumValueBetweenBands)
            {
                // Moving the start to the gap's left side keeps the full width; the end is then
                // only cut, never widened, so a narrow gap gives a narrower band.
                start = minimumValueBetweenBands;
                end = start + deltaBand;
            }

            if (end > maximumValueBetweenBands)
            {
                end = maximumValueBetweenBands;
            }

            return (start, end);
        }

        private int GetLimitBasedOnDuration(int indexSeries = 0)
        {
            // Limitation based on the duration
            var duration = Chart.Series[indexSeries].XValues.Count;
            // 2.5 percent of the sample count, truncated, so 79 samples give 1.
            return (int)(duration * 0.025);
        }

        /// <summary>
        /// Finds the first sample whose X is at or after value and returns the X offsetIndex
        /// samples away, or the sample itself when that index is past the end or the match is the
        /// first sample; 0 when no sample reaches value. With X equal to the index, value 10.5 and
        /// offset 5 give 16, and offset -5 gives 6.
        /// </summary>
        private double GetSeriesValueLimitX(double value, int offsetIndex, int indexSeries = 0)
        {
            var index = 0;
            foreach (var item in Chart.Series[indexSeries].XValues.Value)
            {
                if (value <= item)
                {
                    if (index + offsetIndex < Chart.Series[indexSeries].XValues.Value.Count() && index != 0)
                    {
                        return Chart.Series[indexSeries].XValues.Value[index + offsetIndex];
                    }

                    return Chart.Series[indexSeries].XValues.Value[index];
                }
                index++;
            }

            return 0;
        }

        /// <summary>
        /// Ends a 6MWT drag by reporting the dragged band's tag with its current start and end,
        /// then clears the drag state whether or not a drag was running.
        /// </summary>
        private void ChartBand_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_beginDrag)
            {
                _allowDrag = false;
                double min = GetMinBand(_phaseDrag.Item1);
                double max = GetMaxBand(_phaseDrag.Item1);
                OnResizeBand?.Invoke(sender, new Tuple<int, Tuple<double, double>>(_phaseDrag.Item1, new Tuple<double, double>(min, max)));
            }

            _beginDrag = false;
            _phaseDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
        }

        /// <summary>
        /// Right-click over a phase band opens a menu to delete it or change its phase, remembering
        /// the band in _bandToBeRemove; right-click elsewhere closes any open menu. Other buttons
        /// close the menu and, if a drag was running, report the band's new range through
        /// OnResizeBand before clearing the drag state.
        /// </summary>
        private void ChartBandPhaseSleep_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                var mainTChart = sender as TChart;
                Point position = e.GetPosition(mainTChart);
                double mousePosition = CalcXValueFromMouse(position.X);

                // Chek if exist start date and date
                var bands = GetPhaseBands();
                var item = GetBandInCursor(bands, mousePosition);
                if (item.Item1 != -1)
                {
                    var contextMenu = new ContextMenu();

                    var mnuDelete = new MenuItem
                    {
                        Header = _deleteResources
                    };
                    mnuDelete.Click += DeleteItem_Click;

                    var mnuChangeToRest = new MenuItem
                    {
                        Header = _restResources
                    };
                    mnuChangeToRest.Click += ChangeBandPhaseToRest_Click;

                    var mnuChangeToExercise = new MenuItem
                    {
                        Header = _exerciseResources
                    };
                    mnuChangeToExercise.Click += ChangeBandPhaseToExercise_Click;

                    var mnuChangeToAwake = new MenuItem
                    {
                        Header = _awakeResources
                    };
                    mnuChangeToAwake.Click += ChangeBandPhaseToAwake_Click;

                    var mnuChangeToSleep = new MenuItem
                    {
                        Header = _sleepResources
                    };
                    mnuChangeToSleep.Click += ChangeBandPhaseToSleep_Click;

                    contextMenu.Items.Add(mnuDelete);
                    contextMenu.Items.Add(mnuChangeToRest);
                    contextMenu.Items.Add(mnuChangeToExercise);
                    contextMenu.Items.Add(mnuChangeToAwake);
                    contextMenu.Items.Add(mnuChangeToSleep);

                    Chart.ContextMenu = contextMenu;
                    Chart.ContextMenu.IsOpen = true;

                    // Remembers which band the menu items act on.
                    _bandToBeRemove = item;
                }
                else if (Chart.ContextMenu != null)
                {
                    Chart.ContextMenu.IsOpen = false;
                    Chart.ContextMenu = null;
                }
            }
            else // Other click
            {
                if (Chart.ContextMenu != null)
                {
                    Chart.ContextMenu.IsOpen = false;
                    Chart.ContextMenu = null;
                }
                if (_beginDrag)
                {
                    _allowDrag = false;

                    // The band is looked up by tag and entity, so the reported range is that of
                    // the band actually dragged.
                    double min = GetMinBand(_sleepPhaseDrag.Item1.Item1, _sleepPhaseDrag.Item1.Item2);
                    double max = GetMaxBand(_sleepPhaseDrag.Item1.Item1, _sleepPhaseDrag.Item1.Item2);

                    OnResizeBand?.Invoke(sender, new Tuple<int, Tuple<double, double>>(_sleepPhaseDrag.Item1.Item1, new Tuple<double, double>(min, max)));
                }

                _beginDrag = false;
                _sleepPhaseDrag = new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(0, 0), new Tuple<bool, bool>(false, false));
            }
        }

        private void ChangeBandPhaseToRest_Click(object sender, RoutedEventArgs e)
        {
            ChangeBandTag(_bandToBeRemove.Item1, _bandToBeRemove.Item2, Phase.Rest);   
        }

        private void ChangeBandPhaseToExercise_Click(object sender, RoutedEventArgs e)
        {
            ChangeBandTag(_bandToBeRemove.Item1, _bandToBeRemove.Item2, Phase.Exercise);
        }

        private void ChangeBandPhaseToAwake_Click(object sender, RoutedEventArgs e)
        {
            ChangeBandTag(_bandToBeRemove.Item1, _bandToBeRemove.Item2, Phase.Awake);
        }

        private void ChangeBandPhaseToSleep_Click(object sender, RoutedEventArgs e)
        {
            ChangeBandTag(_bandToBeRemove.Item1, _bandToBeRemove.Item2, Phase.Sleep);
        }

        /// <summary>
        /// Replaces the band with a new one carrying the new phase's tag and colour over the same
        /// span, instead of editing it; the new band gets a fresh entity number and no resizable
        /// edge lines. Phases other than the four listed fall back to rest.
        /// </summary>
        private void ChangeBandTag(int tag, int entity, Phase phase)
        {
            int newBandType = 10;
            Color newColor = Color.FromRgb(0, 250, 250);
            switch (phase)
            {
                case Phase.Rest:
                    newBandType = 10;
                    newColor = Color.FromRgb(0, 250, 250);
                    break;
                case Phase.Exercise:
                    newBandType = 11;
                    newColor = Color.FromRgb(250, 170, 50);
                    break;
                case Phase.Awake:
                    newBandType = 12;
                    newColor = Color.FromRgb(50, 255, 0);
                    break;
                case Phase.Sleep:
                    newBandType = 13;
                    newColor = Color.FromRgb(255, 0, 0);
                    break;
            }
            
            Chart.AutoRepaint = true;
            foreach (var item in Chart.Tools)
            {
                if (item is ColorBand band)
                {
                    var tuple = band.Tag as Tuple<int, Tuple<int, object>>;

                    if (tuple.Item2.Item1 == tag && tuple.Item1 == entity)
                    {
                        Chart.Tools.Remove(band);
                        _bands.Remove(band);

                        // Start and End are read from the removed object, which still holds them.
                        AddBand(new Tuple<int, object>(newBandType, null), new Tuple<bool, bool>(false, false), band.Start, band.End, newColor, newColor, 1, "", 50);
                        break;
                    }
                }
            }

            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Turns on artefact editing: double-click adds or removes an artefact band, right-click
        /// offers delete, and edges can be dragged within the first series' X range. It shares drag
        /// flags with the other band modes.
        /// </summary>
        public void SetBandArtefactsResizable(string delete)
        {
            _deleteResources = delete;

            Chart.MouseUp += ChartBandArtefacts_MouseUp;
            Chart.MouseMove += ChartBandArtefacts_MouseMove;
            Chart.ClickBackground += ChartBandArtefacts_ClickBackground;
            Chart.MouseDoubleClick += ChartBandArtefacts_MouseDoubleClick;
        }

        /// <summary>
        /// A double-click inside an artefact band removes it; elsewhere it adds a black artefact
        /// band at transparency 50, not resizable by its edge lines, spanning about 2.5 percent of
        /// the samples on each side of the mouse as computed by GetSeriesValueRange.
        /// </summary>
        private void ChartBandArtefacts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var mainTChart = sender as TChart;
            Point position = e.GetPosition(mainTChart);
            double mousePosition = CalcXValueFromMouse(position.X);

            // The span is computed before knowing whether a band will be added; only the add
            // branch uses it.
            var positionRange = GetSeriesValueRange(mousePosition);

            // Chek if exist start date and date
            var bands = GetArtefactsBands();

            var item = GetBandInCursor(bands, mousePosition);

            if (item.Item1 != -1)
            {
                // Remove existing band
                RemoveArtefactBand(item.Item1, item.Item2);
            }
            else
            {
                // Add new band
                AddBand(new Tuple<int, object>(ArtefactsTag, null), new Tuple<bool,bool>(false,false), positionRange.Item1, positionRange.Item2, Color.FromRgb(0, 0, 0), Color.FromRgb(0, 0, 0), 1, "", 50);
            }
        }

        /// <summary>
        /// Removes the first band matching tag and entity from Chart.Tools and _bands; the delete
        /// menu also uses it for phase bands, since the match works for any tag value.
        /// </summary>
        private void RemoveArtefactBand(int tag, int entity)
        {
            Chart.AutoRepaint = true;
            foreach (object item in Chart.Tools)
            {
                if (item is ColorBand)
                {
                    var band = item as ColorBand;
                    var tuple = band.Tag as Tuple<int, Tuple<int, object>>;

                    if (tuple.Item2.Item1 == tag && tuple.Item1 == entity)
                    {
                        Chart.Tools.Remove(band);
                        _bands.Remove(band);
                        break;
                    }
                }
            }
            Chart.AutoRepaint = false;
        }

        public void UnSetBandArtefactsResizable()
        {
            Chart.MouseUp -= ChartBandArtefacts_MouseUp;
            Chart.MouseMove -= ChartBandArtefacts_MouseMove;
            Chart.ClickBackground -= ChartBandArtefacts_ClickBackground;
            Chart.MouseDoubleClick -= ChartBandArtefacts_MouseDoubleClick;
        }

        /// <summary>
        /// Same arming step as ChartBand_ClickBackground.
        /// </summary>
        private void ChartBandArtefacts_ClickBackground(object sender, MouseEventArgs e)
        {
            if (_allowDrag)
            {
                _beginDrag = true;
            }
        }


        /// <summary>
        /// Artefact counterpart of the sleep-phase move handler, without the overlap check: any
        /// edge of any artefact band can be dragged within the first series' X range.
        /// </summary>
        private void ChartBandArtefacts_MouseMove(object sender, MouseEventArgs e)
        {
            var mainTChart = sender as TChart;
            Point position = e.GetPosition(mainTChart);
            double mousePosition = CalcXValueFromMouse(position.X);

            if (_beginDrag)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;

                // Moves outside the limits are ignored, leaving the edge at its last accepted
                // position.
                if (mousePosition >= _limitDragMin && mousePosition <= _limitDragMax)
                {
                    SetBandArtefactValue(_artefactsDrag, mousePosition);
                }
            }
            else
            {
                var listBand = GetArtefactsBands();
                var bandSelectedToBeDragged = SearchBandArtefactsWithCursor(listBand, mousePosition, 0, listBand.Count() - 1);

                if (bandSelectedToBeDragged.Item1.Item1 != -1)
                {
                    var count = Chart.Series[0].XValues.Value.Count();
                    _limitDragMin = GetSeriesValueLimitX(Chart.Series[0].XValues.Value[0], 0);
                    _limitDragMax = GetSeriesValueLimitX(Chart.Series[0].XValues.Value[count - 1], 0);

                    Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                    Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;
                    _allowDrag = true;
                    Chart.AutoRepaint = false;
                    _artefactsDrag = bandSelectedToBeDragged;
                }
                else
                {
                    Chart.Cursor = System.Windows.Input.Cursors.Arrow;
                    Cursor.Cursor = System.Windows.Input.Cursors.Arrow;
                    _allowDrag = false;
                    Chart.AutoRepaint = true;
                    _artefactsDrag = new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(0, 0), new Tuple<bool, bool>(false, false));
                }
            }
        }

        /// <summary>
        /// Right-click over an artefact band opens a one-item delete menu; other buttons close the
        /// menu and, after a drag, report the band's entity and its new range through
        /// OnResizeArtefacts.
        /// </summary>
        private void ChartBandArtefacts_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                var mainTChart = sender as TChart;
                Point position = e.GetPosition(mainTChart);
                double mousePosition = CalcXValueFromMouse(position.X);

                // Chek if exist start date and date
                var bands = GetArtefactsBands();
                var item = GetBandInCursor(bands, mousePosition);
                if (item.Item1 != -1)
                {
                    var contextMenu = new ContextMenu();

                    var mnuDelete = new MenuItem
                    {
                        Header = _deleteResources
                    };
                    mnuDelete.Click += DeleteItem_Click;
                    contextMenu.Items.Add(mnuDelete);

                    Chart.ContextMenu = contextMenu;
                    Chart.ContextMenu.IsOpen = true;

                    _bandToBeRemove = item;
                }
                else if (Chart.ContextMenu != null)
                {
                    Chart.ContextMenu.IsOpen = false;
                    Chart.ContextMenu = null;
                }
            }
            else // Other click
            {
                if (Chart.ContextMenu != null)
                {
                    Chart.ContextMenu.IsOpen = false;
                    Chart.ContextMenu = null;
                }
                if (_beginDrag)
                {
                    _allowDrag = false;

                    double min = GetMinBand(_artefactsDrag.Item1.Item1, _artefactsDrag.Item1.Item2);
                    double max = GetMaxBand(_artefactsDrag.Item1.Item1, _artefactsDrag.Item1.Item2);

                    OnResizeArtefacts?.Invoke(sender, new Tuple<int, Tuple<double, double>>(_artefactsDrag.Item1.Item2, new Tuple<double, double>(min, max)));
                }
                _beginDrag = false;

                _artefactsDrag = new Tuple<Tuple<int, int>, Tuple<bool, bool>>(new Tuple<int, int>(0, 0), new Tuple<bool, bool>(false, false));
            }
        }

        /// <summary>
        /// Removes the band remembered by the last right-click menu, detaches this handler from the
        /// first menu item, which is the delete item in both the artefact and the sleep-phase
        /// menus, and closes the menu.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            RemoveArtefactBand(_bandToBeRemove.Item1, _bandToBeRemove.Item2);

            ((Chart.ContextMenu.Items[0]) as MenuItem).Click -= DeleteItem_Click;
            Chart.ContextMenu.IsOpen = false;
            Chart.ContextMenu = null;
        }

        /// <summary>
        /// Turns on Gantt editing: double-click on free space raises ChartDoubleClick, right-click
        /// inside a bar offers delete, hovering an edge allows resizing and hovering inside a bar
        /// allows moving it.
        /// </summary>
        public void SetGanttResizable(string deleteString)
        {
            _deleteResources = deleteString;

            Chart.MouseUp += ChartGantt_MouseUp;
            Chart.MouseMove += ChartGantt_MouseMove;
            Chart.ClickBackground += ChartGantt_ClickBackground;
            Chart.MouseDoubleClick += ChartGantt_MouseDoubleClick;
        }


        /// <summary>
        /// True when value lies strictly inside a registered Gantt bar, judged by each bar's first
        /// point.
        /// </summary>
        private bool ExistGanttInValue(double value)
        {
            foreach (var tag in GanttTag)
            {
                var gantt = Chart.Series[tag] as Gantt;
                if (gantt.StartValues[0] < value && gantt.EndValues[0] > value)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a new Gantt bar at height 80 centred on the last double-click, spanning 10 percent
        /// of the visible bottom range on each side, under the lowest tag not in GanttTag. With a
        /// visible range of 1.0 the bar runs from the click minus 0.1 to the click plus 0.1. The
        /// later Chart.Series[tag] lookups find it only if the new tag equals the Gantt's position
        /// in the chart.
        /// </summary>
        public void addGanttFromMouse(string text)
        {
            int tag = 0;
            while (GanttTag.Contains(tag))
            {
                tag++;
            }

            var range = (Chart.Axes.Bottom.Maximum - Chart.Axes.Bottom.Minimum) * 0.1;

            // Add gantt
            AddCustomGantt(tag, 2, false);
            AddGanttPoint(tag, DateTime.FromOADate(_mouseValue - range), DateTime.FromOADate(_mouseValue + range), 80, text);
        }

        /// <summary>
        /// Records the X of the double-click for addGanttFromMouse and raises ChartDoubleClick only
        /// when that X falls outside every registered bar.
        /// </summary>
        private void ChartGantt_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var mainTChart = sender as TChart;
            Point position = e.GetPosition(mainTChart);
            _mouseValue = CalcXValueFromMouse(position.X);

            if (!ExistGanttInValue(_mouseValue))
            {
                ChartDoubleClick?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Right-click inside a bar opens a delete menu and freezes hover handling until a delete
        /// or a right-click elsewhere clears _tagGanttToBeRemove; any other button ends a drag or
        /// shift and clears the drag target.
        /// </summary>
        private void ChartGantt_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                
                var mainTChart = sender as TChart;
                Point position = e.GetPosition(mainTChart);
                double mousePosition = CalcXValueFromMouse(position.X);

                // Chek if exist other oxygen start date and date
                var tag = GetTagGanttFromValue(mousePosition);
                
                if (tag != -1)
                {
                    var contextMenu = new ContextMenu();

                    var mnuDelete = new MenuItem
                    {
                        Header = _deleteResources
                    };
                    mnuDelete.Click += DeleteOxygen_Click;
                    contextMenu.Items.Add(mnuDelete);

                    Chart.ContextMenu = contextMenu;
                    Chart.ContextMenu.IsOpen = true;

                    _tagGanttToBeRemove = tag;
                }
                else
                {
                    if (Chart.ContextMenu != null)
                    {
                        Chart.ContextMenu.IsOpen = false;
                        Chart.ContextMenu = null;
                    }
                    _tagGanttToBeRemove = -1;
                }
            }
            else // Other click
            {
                // The release clears both begin flags, so the next drag or shift needs a new
                // background click.
                if (_beginDragOxygen)
                {
                    _allowDragOxygen = false;
                }
                if (_beginShiftOxygen)
                {
                    _allowShiftOxygen = false;
                    _tagGanttToBeRemove = -1;
                    _beginShiftOxygen = false;
                }
                _beginDragOxygen = false;
                _beginShiftOxygen = false;
                _ganttDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
            }
        }

        /// <summary>
        /// Empties the chosen Gantt, drops it from GanttTag and the tag map, and removes the first
        /// band sharing its tag, which is the text band added with it. The emptied Gantt series
        /// stays in Chart.Series.
        /// </summary>
        private void DeleteOxygen_Click(object sender, RoutedEventArgs e)
        {
            (Chart.Series[_tagGanttToBeRemove] as Gantt).Clear();
            GanttTag.Remove(_tagGanttToBeRemove);
            Series.Remove(_tagGanttToBeRemove);
            foreach (var item in Chart.Tools)
            {
                if (item is ColorBand)
                {
                    var band = item as ColorBand;

                    var tag = band.Tag as Tuple<int, Tuple<int, object>>;

                    if (tag.Item2.Item1 == _tagGanttToBeRemove)
                    {
                        RemoveBand(band);
                        _tagGanttToBeRemove = -1;
                        _beginShiftOxygen = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Lists each registered Gantt's tag with its lowest and highest X, sorted by the lowest,
        /// for the edge search.
        /// </summary>
        private List<Tuple<int, Tuple<double, double>>> GetGanttOxygen()
        {
            var gantts= new List<Tuple<int, Tuple<double, double>>>();

            foreach (var tag in GanttTag)
            {
                var gantt = new Tuple<int, Tuple<double, double>>(tag, new Tuple<double, double>((Chart.Series[tag] as Gantt).MinXValue(), (Chart.Series[tag] as Gantt).MaxXValue()));
                gantts.Add(gantt);
            }

            gantts = gantts.OrderBy(x => x.Item2.Item1).ToList();
            return gantts;
        }
        
        /// <summary>
        /// Moves the whole bar by the mouse travel since the last step and keeps its text band in
        /// line. A bar from 10 to 20 with the anchor at 15 and the mouse at 17 becomes 12 to 22,
        /// and the anchor moves to 17. The bar is rebuilt at height 80, the height
        /// addGanttFromMouse uses, without a label.
        /// </summary>
        private void SetGanttNewValue(int tag, double NewValue)
        {
            var ganttStart = (Chart.Series[tag] as Gantt).StartValues[0];
            var ganttEnd = (Chart.Series[tag] as Gantt).EndValues[0];

            var delta = NewValue - _mousePositionShift;

            (Chart.Series[tag] as Gantt).Clear();
            (Chart.Series[tag] as Gantt).Add(ganttStart + delta, ganttEnd + delta, 80);

            SetBandValue(new Tuple<int, Tuple<bool, bool>>(tag, new Tuple<bool, bool>(true, false)), ganttStart + delta);
            SetBandValue(new Tuple<int, Tuple<bool, bool>>(tag, new Tuple<bool, bool>(false, true)), ganttEnd + delta);

            _mousePositionShift = NewValue;
        }

        /// <summary>
        /// Rebuilds the bar with one edge moved to NewValue at height 80 and moves the same edge of
        /// its text band.
        /// </summary>
        private void SetGanttValue(Tuple<int, Tuple<bool, bool>> GanttTag, double NewValue)
        {
            if (GanttTag.Item2.Item1) // Start
            {
                var end = (Chart.Series[GanttTag.Item1] as Gantt).EndValues[0];
                (Chart.Series[GanttTag.Item1] as Gantt).Clear();
                (Chart.Series[GanttTag.Item1] as Gantt).Add(NewValue, end, 80);
                SetBandValue(new Tuple<int, Tuple<bool, bool>>(GanttTag.Item1, new Tuple<bool, bool>(true, false)), NewValue);
            }
            if (GanttTag.Item2.Item2) // Finish
            {
                var start = (Chart.Series[GanttTag.Item1] as Gantt).StartValues[0];
                (Chart.Series[GanttTag.Item1] as Gantt).Clear();
                (Chart.Series[GanttTag.Item1] as Gantt).Add(start, NewValue, 80);
                SetBandValue(new Tuple<int, Tuple<bool, bool>>(GanttTag.Item1, new Tuple<bool, bool>(false, true)), NewValue);
            }
        }

        /// <summary>
        /// During a shift the bar follows the mouse while only the left button is held; during an
        /// edge drag the edge follows the mouse; otherwise the hover test decides whether an edge
        /// (drag) or a bar interior (shift) is under the mouse and sets the cursor shape. Limits
        /// are the visible bottom range at hover time.
        /// </summary>
        private void ChartGantt_MouseMove(object sender, MouseEventArgs e)
        {
            var mainTChart = sender as TChart;
            
            Point position = e.GetPosition(mainTChart);
            double mousePosition = CalcXValueFromMouse(position.X);

            // The open right-click menu blocks hover, so the chosen bar cannot change under it.
            if (_tagGanttToBeRemove != -1)
            {
                return;
            }

            if (_beginShiftOxygen)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = System.Windows.Input.Cursors.Hand;
                Cursor.Cursor = System.Windows.Input.Cursors.Hand;

                // The shift applies only with the left button down and the right one up.
                if (e.RightButton != MouseButtonState.Pressed && e.LeftButton == MouseButtonState.Pressed)
                {
                    if (mousePosition >= _limitDragMinOxygen && mousePosition <= _limitDragMaxOxygen)
                    {
                        SetGanttNewValue(_ganttShiftTag, mousePosition);
                        Chart.AutoRepaint = true;
                    }
                }
            }
            else if (_beginDragOxygen)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;

                if (mousePosition >= _limitDragMinOxygen && mousePosition <= _limitDragMaxOxygen)
                {
                    SetGanttValue(_ganttDrag, mousePosition);
                    Chart.AutoRepaint = true;
                }
            }
            else
            {
                // Edge hits take priority over interior hits.
                var listGantt = GetGanttOxygen();
                var ganttSelectedToBeDragged = SearchGanttWithCursor(listGantt, mousePosition, 0, listGantt.Count - 1);

                if (ganttSelectedToBeDragged.Item1 != -1)
                {
                    Chart.Cursor = System.Windows.Input.Cursors.SizeWE;
                    Cursor.Cursor = System.Windows.Input.Cursors.SizeWE;
                    _allowDragOxygen = true;
                    Chart.AutoRepaint = false;
                    _ganttDrag = ganttSelectedToBeDragged;

                    _limitDragMinOxygen = Chart.Axes.Bottom.Minimum;
                    _limitDragMaxOxygen = Chart.Axes.Bottom.Maximum;
                }
                else
                {
                    // Inside a bar but away from its edges: remember the bar and the mouse X as
                    // the shift anchor.
                    int GanttTagToMove = GetTagGanttFromValue(mousePosition);
                    if(GanttTagToMove != -1)
                    {
                        _limitDragMinOxygen = Chart.Axes.Bottom.Minimum;
                        _limitDragMaxOxygen = Chart.Axes.Bottom.Maximum;

                        Chart.Cursor = System.Windows.Input.Cursors.Hand;
                        Cursor.Cursor = System.Windows.Input.Cursors.Hand;
                        _ganttShiftTag = GanttTagToMove;
                        _mousePositionShift = mousePosition;
                        _allowShiftOxygen = true;
                        _allowDragOxygen = false;
                    } else
                    {
                        _allowShiftOxygen = false;
                        _mousePositionShift = 0;
                        _ganttShiftTag = -1;

                        Chart.Cursor = System.Windows.Input.Cursors.Arrow;
                        Cursor.Cursor = System.Windows.Input.Cursors.Arrow;
                        _allowDragOxygen = false;
                        Chart.AutoRepaint = true;
                        _ganttDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first registered tag whose bar strictly contains value, or -1.
        /// </summary>
        private int GetTagGanttFromValue(double value)
        {
            foreach (var tag in GanttTag)
            {
                var gantt = Chart.Series[tag] as Gantt;
                if (gantt.StartValues[0] < value && gantt.EndValues[0] > value)
                {
                    return tag;
                }
            }
            return -1;
        }

        /// <summary>
        /// A background click starts whichever action hover allowed, edge drag first, and is
        /// ignored while one is already running.
        /// </summary>
        private void ChartGantt_ClickBackground(object sender, MouseEventArgs e)
        {
            if (!_beginDragOxygen && !_beginShiftOxygen)
            {
                if (_allowDragOxygen)
                {
                    _beginDragOxygen = true;
                }
                else if (_allowShiftOxygen)
                {
                    _beginShiftOxygen = true;
                }
            }
        }

        /// <summary>
        /// Refreshes band caption positions after the chart draws.
        /// </summary>
        private void AfterDraw(object sender, Graphics3D g)
        {
            BandText();
        }

        /// <summary>
        /// Resets every trial line wider than SeriesLineWidth to that width and widens the line
        /// with this trial id to 4.5. If more than one line has the id, SingleOrDefault throws and
        /// the catch leaves all lines at the base width with none highlighted; any other exception
        /// is swallowed too.
        /// </summary>
        private void OnTrialClicked(object sender, int trialId)
        {
            try
            {
                var series = Chart.Series.OfType<ValneviaFastLine>();
                series.ForEach(s =>
                {
                    if (s.LinePen.Width > SeriesLineWidth)
                    {
                        s.LinePen.Width = SeriesLineWidth;
                    }
                });

                var line = series.SingleOrDefault(s => s.TrialId == trialId);
                if (line != null)
                {
                    line.LinePen.Width = 4.5;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes a bubble series from the chart and the tag map; its points are cleared first
        /// through the series at position tag.
        /// </summary>
        public void RemoveBubbleSeries(int tag)
        {
            if (Series.ContainsKey(tag) && Series[tag] is Bubble bubble)
            {
                ((Bubble)Chart.Series[tag]).Clear();
                Chart.Series.Remove(bubble);
                Series.Remove(tag);
            }
        }

        /// <summary>
        /// Clears the line's points and drops its map entry without calling Chart.Series.Remove,
        /// unlike RemoveBubbleSeries, so the emptied series keeps its position in the chart.
        /// </summary>
        public void RemoveLineSeries(int tag)
        {
            if (Series.ContainsKey(tag) && Series[tag] is Line line)
            {
                ((Line)Chart.Series[tag]).Clear();
                Series.Remove(tag);
            }
        }

        /// <summary>
        /// Returns the configured flag; it adds nothing itself.
        /// </summary>
        public bool AddPredictedArea()
        {
            return _chartConfiguration.ShowPredictedArea;
        }

        public void AddCustomHorizontalAxis((double min, double max) extremes) => AddCustomHorizontalAxis(Tuple.Create(extremes.min, extremes.max));

        /// <summary>
        /// Each call adds another handler that forwards right-button-up to ChartRightClick.
        /// </summary>
        public void SetRightClick() => Chart.MouseRightButtonUp += (_, e) => ChartRightClick?.Invoke(this, e);

        /// <summary>
        /// Adds a new custom axis, then styles the first custom axis in the chart as a horizontal
        /// line at y = 0 within extremes. Its position is -min / (max - min) × 100, so (-7, 7)
        /// gives 50 and (0, 8) gives 0; equal extremes give a non-finite position.
        /// </summary>
        public void AddCustomHorizontalAxis(Tuple<double, double> extremes)
        {
            Chart.Axes.Custom.Add(new Axis());

            // Specifies the Axis pen width and color
            Chart.Axes.Custom[0].AxisPen.Width = 1.5;
            Chart.Axes.Custom[0].AxisPen.Color = Colors.Black;
            Chart.Axes.Custom[0].AxisPen.Visible = true;

            // Specifies the custom axis position as a percentage of the chart height
            Chart.Axes.Custom[0].Horizontal = true;
            Chart.Axes.Custom[0].RelativePosition = -extremes.Item1 / (extremes.Item2 - extremes.Item1) * (100);  // 0.0 corresponde à linha horizontal em 0
        }


        /// <summary>
        /// Adds a blue horizontal axis at yPosition within extremes, placed at (y - min) / (max -
        /// min) × 100, so (0, 8) with y 2 gives 25.
        /// </summary>
        public void AddCustomHorizontalAxisAt(Tuple<double, double> extremes, double yPosition)
        {
            var axis = new Axis();
            Chart.Axes.Custom.Add(axis);

            axis.AxisPen.Visible = true;
            axis.AxisPen.Width = 1;

            axis.AxisPen.Color = Color.FromRgb(0, 0, 255);
            axis.Horizontal = true;

            axis.RelativePosition = (yPosition - extremes.Item1) / (extremes.Item2 - extremes.Item1) * 100;

        }
        /// <summary>
        /// Recomputes the first custom axis position for new extremes, for example after the left
        /// range changes; nothing happens when the chart has no custom axis.
        /// </summary>
        internal void ModifyCustomHorizontalAxisPosition(Tuple<double, double> extremes)
        {
            if (Chart.Axes.Custom.Count > 0)
            {
                Chart.Axes.Custom[0].RelativePosition = -extremes.Item1 / (extremes.Item2 - extremes.Item1) * (100);
            }
        }
    }
}
