/*
 * Wraps a TeeChart WPF chart behind the IChart calls. Initialize sets axis ranges per chart type,
 * and the Add* methods register series under integer tags, both in Series and in Chart.Series,
 * before points, zoom windows and cursors are applied to them. Colour bands are ColorBand tools
 * attached to the chart, listed in _bands, labelled through _bandsText and tagged (entity,
 * (category tag, payload)), where entity comes from the _entity counter. Baseline/recovery,
 * sleep-phase, artefact and gantt editing modes are switched on by their Set*Resizable methods,
 * which hook chart mouse events. In each mode, hovering a band edge permits a drag, a background
 * click starts it, mouse moves set the edge, and mouse up reports the span and resets the shared
 * flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RenraLio;
using RenraLio.Interfaces;
using RenraLio.Models.TeeChart;
using RenraLio.Services;
using JalbeRo.Services;
using BradeRio;
using SeltaVel;
using ValneviaUtilities.Visual;
using ValneviaUtilities.WPF;
using Steema.TeeChart.WPF.Styles;
using Steema.TeeChart.WPF.Tools;
using DateTimeStep = Steema.TeeChart.WPF.DateTimeSteps;
using Line = Steema.TeeChart.WPF.Styles.Line;
using Series = Steema.TeeChart.WPF.Styles.Series;
using Utils = Steema.TeeChart.WPF.Utils;
using TChart = Steema.TeeChart.WPF.TChart;
using Axis = Steema.TeeChart.WPF.Axis;
using ScrollModes = Steema.TeeChart.WPF.ScrollModes;
using ZoomDirections = Steema.TeeChart.WPF.ZoomDirections;
using GetAxisDrawLabelEventArgs = Steema.TeeChart.WPF.GetAxisDrawLabelEventArgs;

namespace JalbeRo.Views
{
    public partial class TeeChartUserControl : UserControl, IChart
    {
        /// <summary>
        /// Category tags stored in Item2.Item1 of every band Tag. GetArtefactsBands filters on
        /// ArtefactsTag, GetPhaseBands on the four phase tags, and the baseline/recovery drag code
        /// on BaselineTag and RecoveryTag.
        /// </summary>
        private const int ArtefactsTag = 1;
        private const int RestingTag = 10;
        private const int ExerciseTag = 11;
        private const int AwakeTag = 12;
        private const int SleepTag = 13;
        private const int BaselineTag = 14;
        private const int RecoveryTag = 16;
        /// <summary>
        /// Default pen width for series made by AddSeries. OnTrialClicked narrows any wider line
        /// back to this value and widens the selected trial to 1.5 times it, which is 4.5.
        /// </summary>
        private const int SeriesLineWidth = 3;
        /// <summary>
        /// Bottom-axis label format used by the OXY chart types.
        /// </summary>
        private const string DateTimeFormat = "HH:mm:ss";
        /// <summary>
        /// Set to the TeeChart control once the user control has loaded, so it is unset before the
        /// Loaded event.
        /// </summary>
        public object ChartElement;
        /// <summary>
        /// Public delegate fields, not events. Handlers in this class invoke whatever delegate is
        /// stored at the moment of the call, except BandClick, which AddBand and AddTextBand copy
        /// into each band's Click event when the band is created.
        /// </summary>
        public MouseEventHandler BandClick;
        public EventHandler BandDragStart;
        public EventHandler BandDragEnd;
        public EventHandler CursorChange;
        public MouseEventHandler ChartMouseMove;
        public EventHandler<MouseEventArgs> Click;
        public EventHandler<MouseEventArgs> ChartRightClick;
        public EventHandler<MouseEventArgs> ChartDoubleClick;
        public EventHandler<MouseWheelEventArgs> ChartMouseWheel;
        public Steema.TeeChart.WPF.SeriesEventHandler SeriesClick;
        /// <summary>
        /// Maps a caller-chosen tag to its series. Methods that read Chart.Series[tag] (AddPoint,
        /// AddPoints, SetGantColor, AddBubble, AddLine, RemoveBubbleSeries, RemoveLineSeries) treat
        /// the tag as a position in the chart's own list. Those tags therefore have to match the
        /// order in which the series were added, starting at 0.
        /// </summary>
        public Dictionary<int, Series> Series = new Dictionary<int, Series>();
        /// <summary>
        /// Bands created through AddBand and AddTextBand. Constructing a ColorBand with Chart.Chart
        /// also attaches it to Chart.Tools, and the search and drag methods read bands from
        /// Chart.Tools rather than from this list.
        /// </summary>
        private readonly List<ColorBand> _bands = new List<ColorBand>();
        /// <summary>
        /// Label for each band, keyed by the band's entity number. A null value keeps the key
        /// present for bands without text, so BandText can index by entity without a missing key.
        /// </summary>
        private readonly Dictionary<int, TextBlock> _bandsText = new Dictionary<int, TextBlock>();
        /// <summary>
        /// Category tag given to artefact bands created by double-click.
        /// </summary>
        private readonly int _artifactTag = ArtefactsTag;
        private ChartType _chartType;
        private ChartConfiguration _chartConfiguration;
        /// <summary>
        /// Tolerance used in two unit systems: AddPointAndResize compares it against raw axis
        /// units, while the band search methods compare it against X values scaled by 1000 or
        /// 10000.
        /// </summary>
        private const int Tolerance = 1;
        /// <summary>
        /// _dynamicAxis is the master switch read by AddPoint. _dynamicAxesX and _dynamicAxesY
        /// choose which axis pairs UpdateAxes slides.
        /// </summary>
        private bool _dynamicAxis;
        private bool _dynamicAxesX;
        private bool _dynamicAxesY;
        /// <summary>
        /// Cached axis extents written by Initialize and shifted by UpdateAxes. Any pair not set
        /// for a chart type stays at (0, 0).
        /// </summary>
        private (double min, double max) _bottomAxes = (0, 0);
        private (double min, double max) _topAxes = (0, 0);
        private (double min, double max) _leftAxes = (0, 0);
        private (double min, double max) _rightAxes = (0, 0);
        private bool _showInfo;
        /// <summary>
        /// Counter that gives each new band a unique entity number. It is incremented before use,
        /// so the first band gets 1.
        /// </summary>
        private int _entity = 0;
        /// <summary>
        /// Texts that Right_GetAxisDrawLabel substitutes for right-axis labels 0 to 5.
        /// </summary>
        private List<string> _labelsAxe;
        /// <summary>
        /// Sample indexes into the X values of series tag 0 that define the zoom window. The window
        /// starts at _min + _sliderValue and ends at _max + _sliderValue.
        /// </summary>
        private int _min;
        private int _max;
        private int _sliderValue;
        /// <summary>
        /// (category tag, entity) of the band a context menu was opened on. The menu handlers read
        /// it later; -1 means no band.
        /// </summary>
        private Tuple<int, int> _bandToBeRemove = new Tuple<int, int>(-1, 0);
        /// <summary>
        /// Gantt interaction flags. The allow flags record that the mouse hovers an edge (resize)
        /// or a bar body (shift). The begin flags record that a background click has turned that
        /// permission into an active operation.
        /// </summary>
        private bool _allowDragOxygen = false;
        private bool _beginDragOxygen = false;
        private bool _beginShiftOxygen = false;
        private bool _allowShiftOxygen = false;
        /// <summary>
        /// X range within which a gantt resize or shift may be applied. ChartGantt_MouseMove sets
        /// it to the visible bottom-axis range.
        /// </summary>
        private double _limitDragMinOxygen;
        private double _limitDragMaxOxygen;
        /// <summary>
        /// Bottom-axis value at the last gantt double-click. AddGanttFromMouse and
        /// AddGanttFromMouseByTag place the new bar relative to it.
        /// </summary>
        private double _mouseValue = 0d;
        /// <summary>
        /// X value of the mouse at the last accepted shift step. SetGanttNewValue moves a bar by
        /// the difference between the new mouse X and this value.
        /// </summary>
        private double _mousePositionShift = 0d;
        /// <summary>
        /// Current bottom-axis date window for the real-time and ESI charts. UpdateAxesDate
        /// compares incoming dates against Item2.
        /// </summary>
        private Tuple<DateTime, DateTime> _dateAxes = new Tuple<DateTime, DateTime>(DateTime.Now, DateTime.Now);
        /// <summary>
        /// Style applied by SetCursor and the Oxy/Esi cursor setups. Initialize switches it to Both
        /// for the bronchial and several FVC chart types.
        /// </summary>
        private CursorToolStyles _cursorStyle = CursorToolStyles.Vertical;
        /// <summary>
        /// Cursor tool that snaps to series points. SetOxyCursor and SetEsiCursor replace it with a
        /// tool built on the chart; OnSeriesMouseEnter retargets its series.
        /// </summary>
        private CursorTool _cursorTool = new CursorTool();
        /// <summary>
        /// Tag of the gantt being shifted, or -1.
        /// </summary>
        private int _ganttShiftTag = -1;
        /// <summary>
        /// (gantt tag, (start edge, end edge)) of the gantt edge under resize, as returned by
        /// SearchGanttWithCursor.
        /// </summary>
        private Tuple<int, Tuple<bool, bool>> _ganttDrag;
        /// <summary>
        /// Gantt tag chosen by a right-click. While it is not -1, ChartGantt_MouseMove returns at
        /// once and ignores all mouse movement.
        /// </summary>
        private int _tagGanttToBeRemove = -1;
        /// <summary>
        /// Tags of gantt series added through AddGanttPoint. Every gantt hit test, the ordering and
        /// the clearing of gantts iterate this list.
        /// </summary>
        private List<int> _ganttTag = new List<int>();
        /// <summary>
        /// Vertical pixel offset for band labels in custom text mode. Each AddGanttPoint call
        /// overwrites it, so every label uses the value from the latest call.
        /// </summary>
        private int _offsetBandTextY = -65;

        /// <summary>
        /// Set by AddTextBand. From then on, BandText places every band label with the custom
        /// offsets instead of the default -50 pixel lift.
        /// </summary>
        private bool _customTextBand = false;
        /// <summary>
        /// Baseline/recovery drag target: (category tag, (start edge, end edge)). -1 means no
        /// target.
        /// </summary>
        private Tuple<int, Tuple<bool, bool>> _phaseDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
        /// <summary>
        /// Artefact and sleep-phase drag targets: ((category tag, entity), (start edge, end edge)).
        /// Unlike _phaseDrag, these identify one exact band by its entity.
        /// </summary>
        private Tuple<Tuple<int, int>, (bool ResizeStart, bool ResizeEnd)> _artefactsDrag = new Tuple<Tuple<int, int>, (bool ResizeStart, bool ResizeEnd)>(new Tuple<int, int>(0, 0), (false, false));
        private Tuple<Tuple<int, int>, (bool ResizeStart, bool ResizeEnd)> _sleepPhaseDrag = new Tuple<Tuple<int, int>, (bool ResizeStart, bool ResizeEnd)>(new Tuple<int, int>(0, 0), (false, false));
        /// <summary>
        /// State shared by the baseline/recovery, sleep-phase and artefact modes. Mouse move sets
        /// _allowDrag over a draggable edge, the background-click handlers promote it to
        /// _isDragging, and mouse up clears both.
        /// </summary>
        private bool _allowDrag;
        private bool _isDragging;
        /// <summary>
        /// Limits within which the mouse-move handlers apply a dragged edge value. Each mode
        /// computes its own limits when it finds a draggable edge.
        /// </summary>
        private double _limitDragMin;
        private double _limitDragMax;
        /// <summary>
        /// Context-menu captions. The Set*Resizable methods replace these defaults with the strings
        /// passed in.
        /// </summary>
        private string _deleteResources = "Delete";
        private string _cancelResources = "Cancel";
        private string _restResources = "Rest";
        private string _exerciseResources = "Exercise";
        private string _awakeResources = "Awake";
        private string _sleepResources = "Sleep";
        /// <summary>
        /// Span computed by a sleep-phase double-click on empty chart. The AddBandPhase*_Click
        /// handlers read it when a menu item is chosen.
        /// </summary>
        private double _newPhaseBandStartAdd;
        private double _newPhaseBandEndAdd;
        /// <summary>
        /// Raised on mouse up after a drag with (category tag, (start, end)). OnResizeBand serves
        /// the baseline/recovery and sleep-phase modes; OnResizeArtefacts serves the artefact mode.
        /// </summary>
        public EventHandler<Tuple<int, Tuple<double, double>>> OnResizeBand;
        public EventHandler<Tuple<int, Tuple<double, double>>> OnResizeArtefacts;

        /// <summary>
        /// Chart-dependent setup waits for Loaded. The visibility handler passes true to
        /// SubscribeOnTrialClick when the control becomes visible and false when it is hidden,
        /// which ties the trial highlight in OnTrialClicked to visibility.
        /// </summary>
        public TeeChartUserControl()
        {
            InitializeComponent();
            Loaded += (c, e) =>
            {
                ChartElement = Chart;
                Chart.Chart.Header.Visible = false;
            };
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
        /// Kept for callers that pass only a chart type. It wraps the type in a ChartConfiguration
        /// whose other settings stay at their defaults.
        /// </summary>
        [Obsolete("Usage of direct chart type is deprecated, use the version with ChartConfiguration instead.")]
        public void Initialize(ChartType type)
        {
            ChartConfiguration configuration = new ChartConfiguration {ChartType = type};
            Initialize(configuration);
        }

        /// <summary>
        /// Disables panning and zoom, then applies the axis setup for the configured chart type.
        /// The ranges are also stored in the cached axis tuples so UpdateAxes can slide them later.
        /// ESI turns vertical panning back on inside the switch. Unknown types leave the axes as
        /// they are.
        /// </summary>
        public void Initialize(ChartConfiguration configuration)
        {
            Chart.Panning.Allow = ScrollModes.None;
            Chart.Zoom.Direction = ZoomDirections.None;
            _chartType = configuration.ChartType;
            _chartConfiguration = configuration;

            // Each case sets fixed extents. Cases that call AddCustomHorizontalAxis also draw a
            // horizontal line at the height of value 0 on the left axis.
            switch (_chartType)
            {
                // Percentage axis 0..100 on X and -50..7 on Y, with the cursor drawing both
                // crosshair lines.
                case ChartType.Broncho_Challenge_Fev1_Fall:
                    _bottomAxes = (0, 100);
                    _leftAxes = (-50, 7);

                    Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);
                    Chart.Axes.Bottom.Ticks.Visible = true;
                    Chart.Axes.Bottom.Labels.Visible = true;
                    Chart.Axes.Bottom.AxisPen.Visible = true;
                    Chart.Axes.Bottom.AxisPen.Width = 1;

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Ticks.Visible = true;
                    Chart.Axes.Left.Increment = 1;
                    Chart.Axes.Left.Labels.Visible = true;
                    Chart.Axes.Left.AxisPen.Visible = true;
                    Chart.Axes.Left.AxisPen.Width = 1;
                    _cursorStyle = CursorToolStyles.Both;
                    break;
                // Flow-volume layout with a dotted grid at every label. With extremes (-12, 14),
                // the custom zero line sits at 12 / 26 * 100, about 46.2 % of the height.
                case ChartType.FVC_FlowVolume:
                case ChartType.FVC_FlowVolume_PREOnly:
                {
                    _leftAxes = (-12, 14);
                    _bottomAxes = (-1, 10);

                    Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);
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

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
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

                    AddCustomHorizontalAxis(_leftAxes);

                    _cursorStyle = CursorToolStyles.Both;
                    break;
                }
                // Volume-time layout from -1 to 7 on X and 0 to 8 on Y. The left axis pen has
                // width 0, so the grid carries the scale.
                case ChartType.FVC_FlowVolumeStaggered:
                case ChartType.FVC_VolumeTime:
                    _bottomAxes = (-1, 7);
                    _leftAxes = (0, 8);

                    Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);
                    Chart.Axes.Bottom.AxisPen.Width = 1;
                    Chart.Axes.Bottom.Increment = 1;
                    Chart.Axes.Bottom.Ticks.Visible = false;
                    Chart.Axes.Bottom.Labels.Font.Bold = false;
                    Chart.Axes.Bottom.Labels.Font.Size = 8;
                    Chart.Axes.Bottom.Grid.DrawEvery = 1;
                    Chart.Axes.Bottom.Grid.Visible = true;
                    Chart.Axes.Bottom.Grid.Style = DashStyles.Dot;

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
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
                // Symmetric -10..10 X range for these types, with a zero line drawn at 12 / 26 of
                // the left axis height.
                case ChartType.FVC_VolumeTimeStaggered:
                case ChartType.FVC_FlowVolumeAtsStandard:
                case ChartType.FVC_VolumeTimeAtsStandard:
                case ChartType.FVC_RealTime_FlowVolume:
                    _bottomAxes = (-10, 10);
                    _leftAxes = (-12, 14);

                    Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);
                    Chart.Axes.Bottom.AxisPen.Visible = true;
                    Chart.Axes.Bottom.Grid.Visible = false;
                    Chart.Axes.Bottom.AxisPen.Width = 1;
                    Chart.Axes.Bottom.Labels.Font.Size = 8;

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Grid.Visible = false;
                    Chart.Axes.Left.AxisPen.Visible = true;
                    Chart.Axes.Left.AxisPen.Width = 1;
                    Chart.Axes.Left.Labels.Font.Size = 8;

                    AddCustomHorizontalAxis(_leftAxes);
                    break;
                // The X range starts at 0 and the left range is symmetric, so the zero line sits
                // at 50 %.
                case ChartType.FVC_RealTime_VolumeTime:
                    _bottomAxes = (-0, 15);
                    _leftAxes = (-7, 7);

                    Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);
                    Chart.Axes.Bottom.AxisPen.Visible = true;
                    Chart.Axes.Bottom.Grid.Visible = false;
                    Chart.Axes.Bottom.AxisPen.Width = 1;
                    Chart.Axes.Bottom.Labels.Font.Size = 8;
                    Chart.Axes.Bottom.Increment = 1;

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Grid.Visible = false;
                    Chart.Axes.Left.Labels.Font.Size = 8;
                    Chart.Axes.Left.AxisPen.Visible = true;
                    Chart.Axes.Left.AxisPen.Width = 1;
                    AddCustomHorizontalAxis(_leftAxes);
                    break;
                // The VC test gets a 60-unit X range with labels every 5; MVV gets 12 units with
                // labels every 1.
                case ChartType.MVV_VolumeTime:
                case ChartType.VC_VolumeTime:
                    _bottomAxes = (0, _chartType == ChartType.VC_VolumeTime ? 60 : 12);
                    _leftAxes = (-7, 7);

                    Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);
                    Chart.Axes.Bottom.Increment = _chartType == ChartType.VC_VolumeTime ? 5 : 1;
                    Chart.Axes.Bottom.AxisPen.Width = 1;

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Grid.Visible = false;
                    Chart.Axes.Left.AxisPen.Visible = true;
                    Chart.Axes.Left.AxisPen.Width = 1;
                    AddCustomHorizontalAxis(_leftAxes);
                    break;
                // Same ranges as the non-real-time variant, but the increment is 1 for both types.
                case ChartType.VC_RealTime_VolumeTime:
                case ChartType.MVV_RealTime_VolumeTime:
                    _bottomAxes = (0, _chartType == ChartType.VC_RealTime_VolumeTime ? 60 : 12);
                    _leftAxes = (-7, 7);

                    Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);
                    Chart.Axes.Bottom.Increment = 1;
                    Chart.Axes.Bottom.AxisPen.Width = 1;

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Grid.Visible = false;
                    Chart.Axes.Left.AxisPen.Visible = true;
                    Chart.Axes.Left.AxisPen.Width = 1;
                    AddCustomHorizontalAxis(_leftAxes);
                    break;
                // The right axis 0..5 carries five levels. SetLabelPositionGraph can replace their
                // labels with texts.
                case ChartType.OXY_Position:
                    _rightAxes = (0, 5);
                    Chart.Axes.Right.SetMinMax(_rightAxes.min, _rightAxes.max);
                    Chart.Axes.Right.Grid.Visible = true;
                    Chart.Axes.Right.Grid.DrawEvery = 1;
                    Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeStep.OneHour);
                    Chart.Axes.Bottom.Labels.DateTimeFormat = DateTimeFormat;
                    Chart.Axes.Bottom.Labels.Visible = false;
                    break;
                // The left axis labels are red and the right axis labels purple, to match the
                // series drawn against them.
                case ChartType.OXY_Vmu:
                    _leftAxes = (0, 400);
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Grid.Visible = true;
                    Chart.Axes.Left.Grid.DrawEvery = 1;
                    Chart.Axes.Left.Labels.Font.Color = Color.FromRgb(255, 0, 0);
                    Chart.Axes.Right.Grid.Visible = false;
                    Chart.Axes.Right.Grid.DrawEvery = 1;
                    Chart.Axes.Right.Labels.Font.Color = Color.FromRgb(95, 48, 226);
                    Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeStep.OneHour);
                    Chart.Axes.Bottom.Labels.DateTimeFormat = DateTimeFormat;
                    Chart.Axes.Bottom.Labels.Visible = true;
                    break;
                // The X axis starts as a five-minute window from the current time. UpdateAxesDate
                // moves it to a fresh window once data passes its end.
                case ChartType.OXY_SpO2_RealTime:
                    _leftAxes = (50, 100);
                    _dateAxes = new Tuple<DateTime, DateTime>(DateTime.Now, DateTime.Now.AddMinutes(5));
                    Chart.Axes.Bottom.Labels.DateTimeFormat = DateTimeFormat;
                    Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeStep.FiveMinutes);
                    Chart.Axes.Bottom.SetMinMax(_dateAxes.Item1, _dateAxes.Item2);
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    break;
                case ChartType.OXY_Bpm_RealTime:
                    _leftAxes = (40, 200);
                    _dateAxes = new Tuple<DateTime, DateTime>(DateTime.Now, DateTime.Now.AddMinutes(5));
                    Chart.Axes.Bottom.Labels.DateTimeFormat = DateTimeFormat;
                    Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeStep.FiveMinutes);
                    Chart.Axes.Bottom.SetMinMax(_dateAxes.Item1, _dateAxes.Item2);
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    break;
                // SpO2 on the left axis (60..100) and heart rate on the right axis (20..180). The
                // configuration decides whether the bottom labels and line are shown.
                case ChartType.OXY_SpO2Bpm:
                case ChartType.OXY_SpO2BpmWithDesat:
                    _leftAxes = (60, 100);
                    _rightAxes = (20, 180);

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Right.SetMinMax(_rightAxes.min, _rightAxes.max);
                    Chart.Axes.Bottom.Ticks.Visible = true;

                    Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeStep.OneHour);
                    Chart.Axes.Bottom.Labels.DateTimeFormat = DateTimeFormat;
                    Chart.Axes.Bottom.Labels.Visible = _chartConfiguration.BottomLabelVisible;
                    Chart.Axes.Bottom.AxisPen.Visible = _chartConfiguration.BottomLineVisible;
                    break;
                // Both vertical axes run from 0 to 1 with hidden labels. Which border lines are
                // visible comes from the configuration.
                case ChartType.OXY_Oxygen:
                    _leftAxes = (0, 1);
                    _rightAxes = (0, 1);

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Right.SetMinMax(_rightAxes.min, _rightAxes.max);

                    Chart.Axes.Bottom.Labels.DateTimeFormat = DateTimeFormat;

                    Chart.Axes.Top.AxisPen.Visible = _chartConfiguration.TopLineVisible;
                    Chart.Axes.Top.AxisPen.Width = 1;

                    Chart.Axes.Left.Labels.Visible = false;
                    Chart.Axes.Right.Labels.Visible = false;

                    Chart.Axes.Bottom.Labels.Visible = _chartConfiguration.BottomLabelVisible;
                    Chart.Axes.Bottom.AxisPen.Visible = _chartConfiguration.BottomLineVisible;
                    Chart.Axes.Right.AxisPen.Visible = _chartConfiguration.RightLineVisible;
                    Chart.Axes.Left.AxisPen.Visible = _chartConfiguration.LeftLineVisible;


                    Chart.Walls.Back.Gradient.StartColor = Color.FromRgb(255, 255, 255);
                    Chart.Walls.Back.Gradient.EndColor = Color.FromRgb(255, 255, 255);
                    Chart.Walls.Back.Visible = false;
                    Chart.Walls.Back.Pen.Color = Color.FromRgb(0, 0, 0);
                    Chart.Axes.Right.Labels.Text = "AAAAA";
                    Chart.Axes.Right.Labels.Visible = true;
                    Chart.Axes.Right.Labels.Angle = 90;
                    break;
                case ChartType.OXY_BpmBar:
                    _leftAxes = (0, 90);
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Increment = 20;
                    Chart.Axes.Bottom.Labels.Visible = false;
                    break;
                case ChartType.OXY_SpO2Bar:
                    _leftAxes = (0, 90);
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Increment = 20;
                    Chart.Axes.Bottom.Labels.Visible = false;
                    break;
                // Transparent chart with both axes hidden, so only the curve is drawn.
                case ChartType.OXY_PlethysmographicCurve:
                    Chart.Background = Brushes.Transparent;
                    Chart.Axes.Left.Visible = false;
                    Chart.Axes.Bottom.Visible = false;
                    break;
                case ChartType.OXY_SleepDesatBar:
                    _leftAxes = (0, 300);
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Bottom.Labels.Visible = false;
                    break;
                // The X axis scales itself to the data; only the left range is fixed.
                case ChartType.Calibration_FlowVolume:
                    _leftAxes = (-14, 14);

                    Chart.Axes.Bottom.Automatic = true;
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Grid.Visible = false;
                    Chart.Axes.Left.AxisPen.Visible = true;
                    Chart.Axes.Left.AxisPen.Width = 1;

                    AddCustomHorizontalAxis(_leftAxes);
                    break;
                // The configuration may supply the left extremes; otherwise ±16 is used, and the
                // zero line follows them.
                case ChartType.Calibration2FlowVolume:
                    _leftAxes = configuration.LeftAxisExtremes ?? (-16, 16);
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Bottom.Automatic = true;

                    Chart.Axes.Left.Grid.Visible = false;
                    Chart.Axes.Left.AxisPen.Visible = true;
                    Chart.Axes.Left.AxisPen.Width = 1;
                    AddCustomHorizontalAxis(_leftAxes);
                    break;
                // Small fonts and ticks tinted with the bottom pen colour. The cursor overlay
                // element is hidden for this type.
                case ChartType.SPIRO_TREND:
                    _bottomAxes = (0, 9);
                    _leftAxes = (0, 7.5);

                    Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);

                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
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

                    Cursor.Visibility = Visibility.Hidden;
                    break;
                // Date axis from a fixed start up to one day after the current time, with vertical
                // panning allowed and every second left grid line drawn.
                case ChartType.ESI:
                    Chart.Panning.Allow = ScrollModes.Vertical;
                    _leftAxes = (0, 10);
                    _dateAxes = new Tuple<DateTime, DateTime>(new DateTime(2015, 7, 1), DateTime.Now.AddDays(1));
                    Chart.Axes.Bottom.Labels.DateTimeFormat = "dd/MM/yyyy";
                    Chart.Axes.Bottom.Increment = Utils.GetDateTimeStep(DateTimeStep.None);
                    Chart.Axes.Bottom.SetMinMax(_dateAxes.Item1, _dateAxes.Item2);
                    Chart.Axes.Bottom.AxisPen.Width = 1;
                    Chart.Axes.Bottom.Ticks.Visible = true;
                    Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);
                    Chart.Axes.Left.Grid.DrawEvery = 2;

                    break;
                default:
                    break;
            }

            // Cursor here is the named overlay element, not the mouse cursor property. It is sized
            // to the control's height at the time Initialize runs.
            Cursor.Height = Height;
        }

        /// <summary>
        /// Builds the chart service bound to this control and the chart type chosen in Initialize,
        /// so Initialize must run first. colorLines may be null, as in the one-argument overload.
        /// </summary>
        public ValneviaChartService GenerateService(Session session, Dictionary<int, ColorWrapper> colorLines)
        {
            return new TeeChartService(this, _chartType, session, colorLines);
        }

        public ValneviaChartService GenerateService(Session session) => GenerateService(session, null);

        /// <summary>
        /// Appends a point to the series at position lineType in Chart.Series. With a Y value, the
        /// axes may also slide by one unit when dynamic axes are enabled. Without one, the
        /// single-value Series.Add overload is used and no axis update happens.
        /// </summary>
        public void AddPoint(int lineType, float x, float? y = null)
        {
            if (y.HasValue)
            {
                Chart.Series[lineType].Add(x, y);

                if (_dynamicAxis) UpdateAxes(x, y.Value);
            }
            else
            {
                Chart.Series[lineType].Add(x);
            }
        }

        /// <summary>
        /// Extends the bottom axis by 2 once a point lands within Tolerance of its maximum. For
        /// example, with a maximum of 10, x = 9.2 leaves a gap of 0.8, so the maximum becomes 12.
        /// AutoRepaint is switched on around the change and left off afterwards.
        /// </summary>
        public void AddPointAndResize(int lineType, float x, float? y = null)
        {
            AddPoint(lineType, x, y);
            if (Chart.Axes.Bottom.Maximum - x <= Tolerance)
            {
                Chart.AutoRepaint = true;
                Chart.Axes.Bottom.Maximum += 2;
                Chart.AutoRepaint = false;
            }
        }


        /// <summary>
        /// Materialises both sequences into arrays and delegates to the float array overload.
        /// </summary>
        public void AddPoints(int lineType, IEnumerable<float> x, IEnumerable<float> y)
        {
            AddPoints(lineType, x.ToArray(), y.ToArray());
        }

        public void AddPoints(int lineType, float[] x, float[] y)
        {
            Chart.Series[lineType].Add(x, y);
        }

        /// <summary>
        /// Repainting is suspended while the arrays are added and turned back on afterwards.
        /// </summary>
        public void AddPoints(int lineType, int[] x, int[] y)
        {
            Chart.AutoRepaint = false;
            Chart.Series[lineType].Add(x, y);
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Adds pairs one at a time with repainting suspended, then re-enables it and repaints the
        /// series once instead of once per point.
        /// </summary>
        public void AddPoints(int lineType, IEnumerable<(double, double)> values)
        {
            Chart.AutoRepaint = false;
            foreach ((double x, double y) in values)
            {
                Chart.Series[lineType].Add(x, y);
            }

            Chart.AutoRepaint = true;
            Chart.Series[lineType].Repaint();
        }


        /// <summary>
        /// Adds a date-positioned point with an empty label. A date past the current window end
        /// resets the window when dynamic axes are on.
        /// </summary>
        public void AddPoint(int lineType, System.DateTime value, float? y)
        {
            Chart.Series[lineType].Add(value, y, "");
            if (_dynamicAxis) UpdateAxesDate(value);
        }

        /// <summary>
        /// Shorthand for a solid oxygen line.
        /// </summary>
        public void AddOxyLine(int tag, int? axes = null) => AddOxyLine(tag, axes, false);

        /// <summary>
        /// Creates a Line series under the tag, with a 3-pixel pen and no sorting, so points are
        /// drawn in insertion order. The hover handlers drive the info block. axes is compared
        /// against the Axes enum values; any other value keeps the default vertical axis. Adding a
        /// tag that already exists throws from Dictionary.Add.
        /// </summary>
        public void AddOxyLine(int tag, int? axes, bool dash, int trialId = 0)
        {
            Series.Add(tag, new Line());
            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;
            ((Series[tag] as Line).LinePen).Width = 3;

            Series[tag].MouseEnter += OnSeriesMouseEnter;
            Series[tag].MouseLeave += OnSeriesMouseLeave;

            if (dash)
                ((Series[tag] as Line).LinePen).Style = DashStyles.Dash;
            Chart.Series.Add(Series[tag]);

            if (axes.HasValue)
            {
                if (axes == (int) Axes.Top) Series[tag].CustomVertAxis = Chart.Axes.Top;
                else if (axes == (int) Axes.Bottom) Series[tag].CustomVertAxis = Chart.Axes.Bottom;
                else if (axes == (int) Axes.Left) Series[tag].CustomVertAxis = Chart.Axes.Left;
                else if (axes == (int) Axes.Right) Series[tag].CustomVertAxis = Chart.Axes.Right;
            }
        }

        /// <summary>
        /// Registers a Gantt series under the tag and in the chart, without sorting and without
        /// legend entries.
        /// </summary>
        public void AddGantt(int tag, int? axes, bool dash, int trialId = 0)
        {
            Series.Add(tag, new Gantt());
            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;
            Chart.Series.Add(Series[tag]);

            if (axes.HasValue)
            {
                if (axes == (int) Axes.Top) Series[tag].CustomVertAxis = Chart.Axes.Top;
                else if (axes == (int) Axes.Bottom) Series[tag].CustomVertAxis = Chart.Axes.Bottom;
                else if (axes == (int) Axes.Left) Series[tag].CustomVertAxis = Chart.Axes.Left;
                else if (axes == (int) Axes.Right) Series[tag].CustomVertAxis = Chart.Axes.Right;
            }
        }

        /// <summary>
        /// Creates a bordered, 20 % transparent Gantt series whose bars use the given colour, or
        /// black. Its Tag holds objectToRefer when given, otherwise the numeric tag, and
        /// GetGanttBandsWithRelatedObject returns that value. With subAxes, the series draws
        /// 10-pixel-high bars on a left sub-axis.
        /// </summary>
        public void AddCustomGantt(int tag, int? axes, bool dash, bool subAxes = false, Color? color = null, object objectToRefer = null)
        {
            Color customColor = color ?? Color.FromRgb(0, 0, 0);

            var customGantt = new Gantt
            {
                ColorEach = false,
                Transparency = 20
            };

            customGantt.LinePen.Visible = true;
            customGantt.LinePen.Style = DashStyles.Dash;
            customGantt.LinePen.Color = customColor;
            customGantt.LinePen.Width = 0;

            customGantt.Pointer.Style = PointerStyles.Rectangle;
            customGantt.Pointer.VertSize = 0;
            if (subAxes)
                customGantt.Pointer.VertSize = 10;
            customGantt.Pointer.InflateMargins = true;
            customGantt.Legend.Visible = false;

            customGantt.Tag = objectToRefer ?? tag;

            Series.Add(tag, customGantt);
            Chart.Series.Add(customGantt);

            if (axes.HasValue)
            {
                if (subAxes)
                {
                    // The first sub-axis request creates the left sub-axis with a fixed 60..100
                    // range and hidden labels. Later requests reuse SubAxes[0] as it is.
                    if (Chart.Axes.Left.SubAxes.Count == 0)
                    {
                        Chart.Axes.Left.SubAxes.Add();
                        Chart.Axes.Left.SubAxes[0].Minimum = 60;
                        Chart.Axes.Left.SubAxes[0].Maximum = 100;
                        Chart.Axes.Left.SubAxes[0].Automatic = false;
                        Chart.Axes.Left.SubAxes[0].Labels.Visible = false;
                    }
                }

                if (axes == (int)Axes.Top) customGantt.CustomVertAxis = Chart.Axes.Top;
                else if (axes == (int)Axes.Bottom) customGantt.CustomVertAxis = Chart.Axes.Bottom;
                else if (axes == (int)Axes.Left) customGantt.CustomVertAxis = subAxes ? Chart.Axes.Left.SubAxes[0] : Chart.Axes.Left;
                else if (axes == (int)Axes.Right) customGantt.CustomVertAxis = Chart.Axes.Right;
            }
        }

        /// <summary>
        /// Adds a point whose colour has alpha 0, so it takes up an X position but is not visible.
        /// </summary>
        public void AddTransparentPoint(int lineTag, System.DateTime value, float? y)
        {
            AddColoredPoint(lineTag, value, y, Color.FromArgb(0, 125, 125, 125));
        }

        /// <summary>
        /// Adds a date point with its own colour, slides the date window like AddPoint when dynamic
        /// axes are on, and indexes Chart.Series by position.
        /// </summary>
        public void AddColoredPoint(int lineTag, System.DateTime value, float? y, Color pointColor)
        {
            Chart.Series[lineTag].Add(value, y, pointColor);
            if (_dynamicAxis) UpdateAxesDate(value);
        }

        /// <summary>
        /// Adds one bar with an empty label to the series at position ganttTag.
        /// </summary>
        public void AddGanttPoint(int ganttTag, System.DateTime startTime, System.DateTime endTime, double y)
        {
            (Chart.Series[ganttTag] as Gantt).Add(startTime, endTime, y, "");
        }

        /// <summary>
        /// Adds a bar in OLE Automation date units and stores the text in ValueFormat, where
        /// GetListGantt reads it back. A text band with category tag equal to ganttTag is laid over
        /// the same span, which lets SetBandValue move band and bar together. Without a colour, the
        /// band is translucent grey; with one, the band takes that colour and its stroke is the
        /// same colour at alpha 0.
        /// </summary>
        public void AddGanttPoint(int ganttTag, System.DateTime startTime, System.DateTime endTime, double y, string text, int offsetBandTextY = -65, Color? backgroundColor = null, bool canResizeStart = true, bool canResizeEnd = true)
        {
            var gantt = Series[ganttTag] as Gantt;
            gantt.Add(startTime.ToOADate(), endTime.ToOADate(), y, text);
            gantt.ValueFormat = text;
            _offsetBandTextY = offsetBandTextY;
            var bandBackgroundColor = Color.FromArgb(128, 50, 50, 50);
            var startColor = Color.FromArgb(0, 255, 50, 50);
            if (backgroundColor != null)
            {
                bandBackgroundColor = backgroundColor.Value;
                startColor = bandBackgroundColor;
                startColor.A = 0;
            }

            AddTextBand(new Tuple<int, object>(ganttTag, null), canResizeStart, canResizeEnd, startTime.ToOADate(), endTime.ToOADate(), bandBackgroundColor, startColor, (int) Axes.Bottom, text, 50);

            // Registers the tag so hit tests, GetGanttBands and ClearGantts can find this gantt.
            _ganttTag.Add(ganttTag);
        }

        /// <summary>
        /// Acts only when the series holds exactly two points. It copies the second X onto the
        /// first, so both points share one X, and leaves AutoRepaint enabled.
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
        /// Converts the ARGB wrapper to a WPF colour for the series with that tag.
        /// </summary>
        public void SetLineColor(int seriesIdentity, ColorWrapper color)
        {
            Series[seriesIdentity].Color = Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue);
        }

        /// <summary>
        /// Recolours the points of the series at position tagGantt whose Y value lies in the range
        /// value..value, which means exactly equal to value.
        /// </summary>
        public void SetGantColor(int tagGantt, int value, Color color)
        {
            Chart.Series[tagGantt].ColorRange(Chart.Series[tagGantt].YValues, value, value, color);
        }

        /// <summary>
        /// Stores the label texts and hooks the right-axis label callback. Each call adds another
        /// subscription of the same handler.
        /// </summary>
        public void SetLabelPositionGraph(List<string> labelsAxe)
        {
            _labelsAxe = labelsAxe;
            Chart.Axes.Right.GetAxisDrawLabel += Right_GetAxisDrawLabel;
        }

        /// <summary>
        /// Replaces the text of right-axis labels 0 to 5 with the matching entry of _labelsAxe,
        /// when the list is long enough. For example, label value 2 with three texts shows the
        /// third text; other values and missing entries keep the chart's own text.
        /// </summary>
        private void Right_GetAxisDrawLabel(object sender, GetAxisDrawLabelEventArgs e)
        {
            if (e.LabelValue == 0d && _labelsAxe.Count >= 1)
            {
                e.Text = _labelsAxe[0];
            }

            if (e.LabelValue == 1d && _labelsAxe.Count >= 2)
            {
                e.Text = _labelsAxe[1];
            }

            if (e.LabelValue == 2d && _labelsAxe.Count >= 3)
            {
                e.Text = _labelsAxe[2];
            }

            if (e.LabelValue == 3d && _labelsAxe.Count >= 4)
            {
                e.Text = _labelsAxe[3];
            }

            if (e.LabelValue == 4d && _labelsAxe.Count >= 5)
            {
                e.Text = _labelsAxe[4];
            }

            if (e.LabelValue == 5d && _labelsAxe.Count >= 6)
            {
                e.Text = _labelsAxe[5];
            }
        }

        /// <summary>
        /// Axis codes follow the Axes enum; any other code changes nothing.
        /// </summary>
        public void SetGridColor(int axes, ColorWrapper color)
        {
            if (axes == (int) Axes.Top)
                Chart.Axes.Top.Grid.Color = Color.FromArgb(color.Alpha, color.Red, color.Green,
                    color.Blue);
            else if (axes == (int) Axes.Bottom)
                Chart.Axes.Bottom.Grid.Color = Color.FromArgb(color.Alpha, color.Red, color.Green,
                    color.Blue);
            else if (axes == (int) Axes.Left)
                Chart.Axes.Left.Grid.Color = Color.FromArgb(color.Alpha, color.Red, color.Green,
                    color.Blue);
            else if (axes == (int) Axes.Right)
                Chart.Axes.Right.Grid.Color = Color.FromArgb(color.Alpha, color.Red, color.Green,
                    color.Blue);
        }

        /// <summary>
        /// Casts the tagged series to Line before setting the pen width.
        /// </summary>
        public void SetLineThickness(int seriesIdentity, double thickness)
        {
            (Series[seriesIdentity] as Line).LinePen.Width = thickness;
        }

        /// <summary>
        /// Creates a band on the given axis with the next entity number. Its drag-line events are
        /// wired to the handlers below, and its Tag is (entity, tag), which every band search
        /// decodes. With non-blank text, a bold label lifted 30 pixels is registered under the
        /// entity; otherwise null keeps the key present for BandText.
        /// </summary>
        public void AddBand(Tuple<int, object> tag, Tuple<bool, bool> resize, double start, double end, Color colorFill, Color colorStroke, int axes, string text, int transparency = 0)
        {
            Chart.AutoRepaint = true;
            _entity++;
            ColorBand color = new ColorBand(Chart.Chart);
            color.Color = colorFill;
            color.Transparency = transparency;
            color.ResizeStart = resize.Item1;
            color.ResizeEnd = resize.Item2;
            color.StartLine.EndDragLine += OnBandDragStart;
            color.EndLine.EndDragLine += OnBandDragEnd;
            color.StartLine.DragLine += OnBandDrag;
            color.EndLine.DragLine += OnBandDrag;
            color.Click += BandClick;
            color.Start = start;
            color.End = end;
            color.StartLinePen.Color = colorStroke;
            color.EndLinePen.Color = colorStroke;
            color.Pen.Color = colorStroke;
            color.Pen.Width = 0.5f;
            color.Tag = new Tuple<int, Tuple<int, object>>(_entity, tag);
            if (!string.IsNullOrWhiteSpace(text))
            {
                _bandsText.Add(_entity, new TextBlock
                {
                    FontSize = 12,
                    TextAlignment = TextAlignment.Center,
                    Text = text,
                    FontWeight = FontWeights.Bold,
                    RenderTransform = new TranslateTransform(0, -30)
                });
            }
            else
            {
                _bandsText.Add(_entity, null);
            }

            if (axes == (int) Axes.Top) color.Axis = Chart.Axes.Top;
            else if (axes == (int) Axes.Bottom) color.Axis = Chart.Axes.Bottom;
            else if (axes == (int) Axes.Left) color.Axis = Chart.Axes.Left;
            else if (axes == (int) Axes.Right) color.Axis = Chart.Axes.Right;

            _bands.Add(color);
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Same as AddBand, except that it also switches BandText into custom positioning for all
        /// bands, and its label is centred and left for BandText to place.
        /// </summary>
        public void AddTextBand(Tuple<int, object> tag, bool canResizeStart, bool canResizeEnd, double start, double end, Color colorFill, Color colorStroke, int axes, string text, int transparency = 0)
        {
            _customTextBand = true;
            Chart.AutoRepaint = true;
            _entity++;
            ColorBand color = new ColorBand(Chart.Chart);
            color.Color = colorFill;
            color.Transparency = transparency;
            color.ResizeStart = canResizeStart;
            color.ResizeEnd = canResizeEnd;
            color.StartLine.EndDragLine += OnBandDragStart;
            color.EndLine.EndDragLine += OnBandDragEnd;
            color.StartLine.DragLine += OnBandDrag;
            color.EndLine.DragLine += OnBandDrag;
            color.Click += BandClick;
            color.Start = start;
            color.End = end;
            color.StartLinePen.Color = colorStroke;
            color.EndLinePen.Color = colorStroke;
            color.Pen.Color = colorStroke;
            color.Tag = new Tuple<int, Tuple<int, object>>(_entity, tag);
            if (!string.IsNullOrWhiteSpace(text))
            {
                _bandsText.Add(_entity, new TextBlock
                {
                    FontSize = 12,
                    TextAlignment = TextAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    Text = text,
                    FontWeight = FontWeights.Bold
                });
            }
            else
            {
                _bandsText.Add(_entity, null);
            }

            if (axes == (int) Axes.Top) color.Axis = Chart.Axes.Top;
            else if (axes == (int) Axes.Bottom) color.Axis = Chart.Axes.Bottom;
            else if (axes == (int) Axes.Left) color.Axis = Chart.Axes.Left;
            else if (axes == (int) Axes.Right) color.Axis = Chart.Axes.Right;

            _bands.Add(color);
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Finds the first band whose category tag equals seriesIndex, recolours it, and changes
        /// its label when one exists. Only that first match changes, and exceptions are logged
        /// instead of thrown.
        /// </summary>
        public void UpdateBandColorAndText(int seriesIndex, string newDescription, Color newColor, int transparency)
        {
            try
            {
                foreach (var band in _bands)
                {
                    var tagBand = band.Tag as Tuple<int, Tuple<int, object>>;
                    if (tagBand != null && tagBand.Item2.Item1 == seriesIndex)
                    {
                        band.Color = newColor;
                        band.Transparency = transparency;
                        if (!_bandsText.ContainsKey(tagBand.Item1)) break;
                        var textBlock = _bandsText[tagBand.Item1];
                        if (textBlock == null) break;
                        textBlock.Text = newDescription;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ValneviaLogger.WriteErrorLog("Error updating text band: " + ex.Message);
            }
        }

        // Returns tag, start, end
        public List<((int, object), double, double)> GetBands()
        {
            List<((int, object), double, double)> bands = new List<((int, object), double, double)>();
            foreach (var tool in Chart.Tools)
            {
                ColorBand band = tool as ColorBand;
                if (band != null)
                {
                    double start = band.StartLine.Value;
                    double end = band.EndLine.Value;
                    if (end < start)
                    {
                        band.Start = end;
                        band.End = start;
                        start = end;
                        end = band.End;
                    }

                    var tagEntity = band.Tag as Tuple<int, Tuple<int, object>>;
                    var tag = (tagEntity.Item2.Item1, tagEntity.Item2.Item2);
                    var ret = (tag, start, end);
                    bands.Add(ret);
                }
            }

            return bands;
        }

        // Returns text, start, end
        public List<(string, double, double)> GetListGantt()
        {
            List<(string, double, double)> gantts = new List<(string, double, double)>();
            foreach (var serie in Chart.Series)
            {
                if (serie is Gantt)
                {
                    var ret = (
                        (serie as Gantt).ValueFormat,
                        (serie as Gantt).StartValues[0],
                        (serie as Gantt).EndValues[0]
                    );

                    gantts.Add(ret);
                }
            }

            return gantts;
        }

        /// <summary>
        /// Detaches the listed bands from the chart and forgets them and their labels. Gantt series
        /// are left as they are.
        /// </summary>
        public void ClearBands()
        {
            foreach (var band in _bands)
            {
                if (band != null) Chart.Tools.Remove(band);
            }

            _bands.Clear();
            _bandsText.Clear();
        }

        /// <summary>
        /// Clears the bands as ClearBands does, then empties each tracked gantt's points and drops
        /// it from the Series dictionary. Chart.Series is not changed here.
        /// </summary>
        public void ClearGantts()
        {
            foreach (var band in _bands)
            {
                if (band != null) Chart.Tools.Remove(band);
            }

            _bands.Clear();
            _bandsText.Clear();

            foreach (int tag in _ganttTag)
            {
                if (Series.ContainsKey(tag))
                {
                    (Series[tag] as Gantt)?.Clear();
                    Series.Remove(tag);
                }
            }

            _ganttTag.Clear();
        }

        /// <summary>
        /// Moves the overlay to the pixel of value on the bottom axis and sets the X value of every
        /// cursor tool. A value of 0 or less moves only the overlay.
        /// </summary>
        public void SetCursorValue(double value)
        {
            Cursor.RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(value), 0);
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is CursorTool && value > 0)
                    (tool as CursorTool).XValue = value;
            }
        }

        /// <summary>
        /// Sets the X value of every cursor tool and leaves the overlay element alone. AutoRepaint
        /// ends enabled.
        /// </summary>
        public void SetOxyCursorValue(double value)
        {
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is CursorTool && value > 0)
                    (tool as CursorTool).XValue = value;
            }

            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Same steps as SetCursorValue, used by the ESI chart.
        /// </summary>
        public void SetEsiCursorPosition(double value)
        {
            Cursor.RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(value), 0);
            foreach (var tool in Chart.Tools)
            {
                if (tool is CursorTool && value > 0)
                    (tool as CursorTool).XValue = value;
            }
        }

        /// <summary>
        /// Converts a pixel X inside the chart into a bottom-axis value. Every mouse handler below
        /// works in these axis values.
        /// </summary>
        public double CalcXValueFromMouse(double xMousePosition)
        {
            return Chart.Axes.Bottom.CalcPosPoint(xMousePosition);
        }

        /// <summary>
        /// SnapToPoint gives the index of the point under the cursor; the X value at that index is
        /// read from the series with tag 0.
        /// </summary>
        public double GetCursorValue()
        {
            return Series[0].XValues[_cursorTool.SnapToPoint()];
        }

        /// <summary>
        /// Needs at least one series. The tool snaps to the first series with a fully transparent
        /// pen, so the visible line is the overlay that OnCursorChange moves. Each call adds the
        /// Change handler and the tool again.
        /// </summary>
        public void SetCursor()
        {
            if (Chart.Series.Count > 0)
            {
                _cursorTool.Snap = true;
                _cursorTool.Style = _cursorStyle;
                _cursorTool.Pen.Color = Color.FromArgb(0, 255, 10, 10);
                _cursorTool.FollowMouse = true;
                _cursorTool.Change += OnCursorChange;
                _cursorTool.CursorClickTolerance = 10;
                _cursorTool.Series = Chart.Series[0];
                Chart.Tools.Add(_cursorTool);
            }
        }

        /// <summary>
        /// Builds a new tool on the chart with a half-transparent red line and zero click
        /// tolerance, and forwards chart mouse moves through ChartMouseMove.
        /// </summary>
        public void SetOxyCursor()
        {
            if (Chart.Series.Count > 0)
            {
                _cursorTool = new CursorTool(Chart.Chart);
                _cursorTool.Active = true;
                _cursorTool.Snap = true;
                _cursorTool.Style = _cursorStyle;
                _cursorTool.Pen.Color = Color.FromArgb(127, 255, 10, 10);
                _cursorTool.FollowMouse = true;
                _cursorTool.Change += OnCursorChange;
                _cursorTool.CursorClickTolerance = 0;
                _cursorTool.Series = Chart.Series[0];
                Chart.MouseMove += OnMouseMove;
            }
        }

        /// <summary>
        /// Like SetOxyCursor, but the line is black and the click tolerance is 10 pixels.
        /// </summary>
        public void SetEsiCursor()
        {
            if (Chart.Series.Count > 0)
            {
                _cursorTool = new CursorTool(Chart.Chart);
                _cursorTool.Active = true;
                _cursorTool.Snap = true;
                _cursorTool.Style = _cursorStyle;
                _cursorTool.Pen.Color = Colors.Black;
                _cursorTool.FollowMouse = true;
                _cursorTool.Change += OnCursorChange;
                _cursorTool.CursorClickTolerance = 10;
                _cursorTool.Series = Chart.Series[0];
                Chart.MouseMove += OnMouseMove;
            }
        }

        /// <summary>
        /// Deactivates the current cursor tool without removing it, so a later Active = true can
        /// show it again.
        /// </summary>
        public void HideCursor()
        {
            if (_cursorTool != null) _cursorTool.Active = false;
        }

        /// <summary>
        /// Adds a solid series on the default axis with trial id 0.
        /// </summary>
        public void AddSeries(int tag = 0) => AddSeries(tag, null, false);

        /// <summary>
        /// Creates a ValneviaFastLine that carries trialId for OnTrialClicked, with unsorted
        /// values. A seriesLineWidth of 0 selects the default width of 3. The axes argument works
        /// as in AddOxyLine.
        /// </summary>
        public void AddSeries(int tag, int? axes, bool dash, int trialId = 0, double seriesLineWidth = 0)
        {
            Series.Add(tag, new ValneviaFastLine {TrialId = trialId, SeriesTag = tag});
            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;
            (Series[tag] as FastLine).LinePen.Width = seriesLineWidth == 0 ? SeriesLineWidth : seriesLineWidth;

            Series[tag].MouseEnter += OnSeriesMouseEnter;
            Series[tag].MouseLeave += OnSeriesMouseLeave;

            if (dash)
                (Series[tag] as FastLine).LinePen.Style = DashStyles.Dash;
            Chart.Series.Add(Series[tag]);

            if (axes.HasValue)
            {
                if (axes == (int) Axes.Top) Series[tag].CustomVertAxis = Chart.Axes.Top;
                else if (axes == (int) Axes.Bottom) Series[tag].CustomVertAxis = Chart.Axes.Bottom;
                else if (axes == (int) Axes.Left) Series[tag].CustomVertAxis = Chart.Axes.Left;
                else if (axes == (int) Axes.Right) Series[tag].CustomVertAxis = Chart.Axes.Right;
            }
        }

        /// <summary>
        /// The dash style is applied only when given, and only to a FastLine; the colour applies to
        /// any series type.
        /// </summary>
        public void ChangeSeriesColor(int tag, Color color, DashStyle style = null)
        {
            if (style != null)
                (Series[tag] as FastLine).LinePen.Style = style;
            Series[tag].Color = color;
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Adds an area filled down to its origin in black with alpha 80, without outline lines.
        /// </summary>
        public void AddAreaSerie(int tag)
        {
            Color c = Colors.Black;
            c.A = 80;
            Series.Add(tag, new Area());
            (Series[tag] as Area).UseOrigin = true;
            (Series[tag] as Area).AreaBrush.Visible = true;
            (Series[tag] as Area).AreaBrush.Color = c;
            (Series[tag] as Area).AreaLines.Visible = false;
            (Series[tag] as Area).MultiArea = MultiAreas.None;
            Series[tag].Color = c;
            Series[tag].Legend.Visible = false;
            Chart.Series.Add(Series[tag]);
        }

        /// <summary>
        /// Adds an unsorted bubble series with a 3-pixel outline.
        /// </summary>
        public void AddBubbleSeries(int tag)
        {
            Series.Add(tag, new Bubble());
            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;
            (Series[tag] as Bubble).LinePen.Width = 3;

            Chart.Series.Add(Series[tag]);
        }

        /// <summary>
        /// Adds a thin black line series without sorting.
        /// </summary>
        public void AddLineSeries(int tag)
        {
            Series.Add(tag, new Line());
            Series[tag].XValues.Order = ValueListOrder.None;
            Series[tag].YValues.Order = ValueListOrder.None;
            Series[tag].Legend.Visible = false;
            (Series[tag] as Line).LinePen.Width = 1;
            (Series[tag] as Line).LinePen.Color = Colors.Black;
            (Series[tag] as Line).Color = Colors.Black;
            Chart.Series.Add(Series[tag]);
        }

        /// <summary>
        /// Shows round 5-pixel markers and legend-style marks. Item 0 of the marks must exist, so
        /// the series needs at least one point, and that first mark is hidden unless hideFirstPoint
        /// is false.
        /// </summary>
        public void ShowLineSeriesPointsAndMarks(int tag, bool hideFirstPoint = true)
        {
            (Series[tag] as Line).Pointer.Visible = true;
            (Series[tag] as Line).Pointer.Style = PointerStyles.Circle;
            (Series[tag] as Line).Pointer.SizeDouble = 5;
            (Series[tag] as Line).Pointer.Pen.Visible = true;
            (Series[tag] as Line).Pointer.Pen.Width = 2;
            (Series[tag] as Line).Marks.Style = MarksStyles.Legend;
            (Series[tag] as Line).Marks.Visible = true;
            (Series[tag] as Line).Marks.Width = 10;
            (Series[tag] as Line).Marks.Items[0].Visible = !hideFirstPoint;
        }

        /// <summary>
        /// Every bubble gets radius 0.2 in axis units, together with its label and colour.
        /// </summary>
        public void AddBubble(int tag, float x, float y, string label, Color color)
        {
            (Chart.Series[tag] as Bubble).Add(x, y, 0.2, label, color);
        }

        /// <summary>
        /// Appends a two-point segment. A line series joins consecutive points, so repeated calls
        /// also connect the end of one segment to the start of the next.
        /// </summary>
        public void AddLine(int tag, float startX, float startY, float endX, float endY)
        {
            (Chart.Series[tag] as Line).Add(startX, startY);
            (Chart.Series[tag] as Line).Add(endX, endY);
        }

        public void AddLine(int tag, double startX, double startY, double endX, double endY)
        {
            (Chart.Series[tag] as Line).Add(startX, startY);
            (Chart.Series[tag] as Line).Add(endX, endY);
        }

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
        /// Hooks click, series click, double click and wheel. Each call adds the handlers again.
        /// </summary>
        public void SetClick()
        {
            Chart.ClickBackground += ClickChart;
            Chart.ClickSeries += ClickChartSeries;
            Chart.MouseDoubleClick += DoubleClickChart;
            Chart.MouseWheel += MouseWheelChart;
        }

        public void SetRightClick()
        {
            Chart.MouseRightButtonUp += RightClickChart;
        }

        /// <summary>
        /// Sets the bottom axis to a time window and returns its bounds and label step, or null
        /// when no series exists.
        /// </summary>
        public (DateTime FirstDate, DateTime LastDate, double ChartIncrement)? SetZoomAndGetIntervalDates(int zoomType,
            int timeStepSeconds)
        {
            if (Series.Count == 0)
            {
                return null;
            }

            Chart.AutoRepaint = true;
            double windowIncrement;
            // The window starts at sample _min + _sliderValue of the series with tag 0. Case 0
            // replaces this start with the first sample.
            DateTime startDate = DateTime.FromOADate(Series[0].XValues.Value[_min + _sliderValue]);
            DateTime endDate;
            switch (zoomType)
            {
                case 1:
                    // _max becomes the window length in samples. With a 2-second step, one hour is
                    // 3600 / 2 = 1800 samples. A timeStepSeconds of 0 throws in cases 1 to 3.
                    _max = 3600 / timeStepSeconds;
                    windowIncrement = Utils.GetDateTimeStep(Steema.TeeChart.WPF.DateTimeSteps.ThirtyMinutes);
                    endDate = startDate.AddHours(1);
                    break;
                case 2:
                    _max = 300 / timeStepSeconds;
                    windowIncrement = Utils.GetDateTimeStep(Steema.TeeChart.WPF.DateTimeSteps.FiveMinutes);
                    endDate = startDate.AddMinutes(5);
                    break;
                case 3:
                    _max = 60 / timeStepSeconds;
                    windowIncrement = Utils.GetDateTimeStep(Steema.TeeChart.WPF.DateTimeSteps.FifteenSeconds);
                    endDate = startDate.AddMinutes(1);
                    break;
                // The full range uses 2-hour labels above 1800 samples and 5-minute labels
                // otherwise, and ends at the last non-zero X value.
                case 0:
                    windowIncrement = Series[0].XValues.Count > 1800
                        ? Utils.GetDateTimeStep(Steema.TeeChart.WPF.DateTimeSteps.TwoHours)
                        : Utils.GetDateTimeStep(Steema.TeeChart.WPF.DateTimeSteps.FiveMinutes);
                    startDate = DateTime.FromOADate(Series[0].XValues.Value[0]);
                    _max = Series[0].XValues.Count;
                    endDate = DateTime.FromOADate(LastPointValid());
                    break;
                default:
                    // Only 0 to 3 are valid zoom types.
                    throw new ArgumentOutOfRangeException(nameof(zoomType), $"Unexpected zoom zoomType: {zoomType}");
            }

            Chart.Axes.Bottom.Increment = windowIncrement;
            Chart.Axes.Bottom.SetMinMax(startDate, endDate);

            // AutoRepaint is on while the axis changes and is left off afterwards.
            Chart.AutoRepaint = false;

            return (startDate, endDate, windowIncrement);
        }

        /// <summary>
        /// Scans backwards from the last X value to index 1 and returns the first non-zero value,
        /// so trailing zero slots are skipped. For X = [a, b, 0, 0] it returns b. Index 0 is not
        /// checked, and 0 is returned when nothing is found.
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
        /// Moves the zoom window to offset value. The end is sample _max + value, or the last
        /// sample when that index runs past the array. Negative offsets return null and leave the
        /// axis unchanged.
        /// </summary>
        public (DateTime FirstDate, DateTime LastDate)? SlideByOffset(int value)
        {
            if (value >= 0)
            {
                Chart.AutoRepaint = true;
                _sliderValue = value;
                var startDate = DateTime.FromOADate(Series[0].XValues.Value[_min + _sliderValue]);
                var endDate = DateTime.FromOADate(Series[0].XValues.Value[Series[0].XValues.Value.Length - 1]);
                if (_max + _sliderValue <= Series[0].XValues.Value.Length - 1)
                {
                    endDate = DateTime.FromOADate(Series[0].XValues.Value[_max + _sliderValue]);
                }

                // Moves the start back 250 ms so the first sample lies inside the visible range
                // instead of on its left edge.
                startDate = startDate.AddMilliseconds(-250);
                Chart.Axes.Bottom.SetMinMax(startDate, endDate);

                Chart.AutoRepaint = false;

                return (startDate, endDate);
            }

            return null;
        }

        /// <summary>
        /// Sets the bottom axis to the given dates, with repaint on during the change and off
        /// afterwards.
        /// </summary>
        public void SlideByDate(DateTime startDate, DateTime endDate)
        {
            Chart.AutoRepaint = true;
            Chart.Axes.Bottom.SetMinMax(startDate, endDate);
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// sender must be a band created by AddBand or AddTextBand, because its Tag is decoded as
        /// (entity, tag). The band's label, tool and list entry are removed, and AutoRepaint ends
        /// off.
        /// </summary>
        public void RemoveBand(object sender)
        {
            Chart.AutoRepaint = true;
            ColorBand band = sender as ColorBand;
            var entity = (band.Tag as Tuple<int, Tuple<int, object>>).Item1;
            _bandsText.Remove(entity);
            Chart.Tools.Remove(band);
            _bands.Remove(band);
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Clears the series stored under the key lineType, but only when lineType is below the
        /// number of registered series.
        /// </summary>
        public void ClearPoints(int lineType)
        {
            if (lineType < Series.Count)
            {
                Series[lineType].Clear();
            }
        }

        /// <summary>
        /// A null min keeps the current minimum. max must have a value. Axes other than X and Y are
        /// ignored.
        /// </summary>
        public void SetAxisMinMax(ChartAxis axis, double? min, double? max)
        {
            switch (axis)
            {
                case ChartAxis.AXIS_X:
                    min ??= Chart.Axes.Bottom.Minimum;
                    Chart.Axes.Bottom.SetMinMax(min.Value, max.Value);
                    break;
                case ChartAxis.AXIS_Y:
                    min ??= Chart.Axes.Left.Minimum;
                    Chart.Axes.Left.SetMinMax(min.Value, max.Value);
                    break;
            }
        }

        /// <summary>
        /// Codes 0 to 3 select the bottom, top, left and right axes; any other code does nothing.
        /// </summary>
        public void SetAxisMinMax(int axis, double min, double max)
        {
            switch (axis)
            {
                case 0:
                    Chart.Axes.Bottom.SetMinMax(min, max);
                    return;
                case 1:
                    Chart.Axes.Top.SetMinMax(min, max);
                    return;
                case 2:
                    Chart.Axes.Left.SetMinMax(min, max);
                    return;
                case 3:
                    Chart.Axes.Right.SetMinMax(min, max);
                    return;
                default:
                    return;
            }
        }

        /// <summary>
        /// Same codes as SetAxisMinMax, for date bounds. AutoRepaint ends off.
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
        /// Only the X and Y axes are supported; any other value throws.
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
        /// Can only switch dynamic axes on. Passing (false, false) keeps the earlier settings.
        /// </summary>
        public void SetDynamicAxis(bool x, bool y)
        {
            if (x || y)
            {
                _dynamicAxis = true;
                _dynamicAxesX = x;
                _dynamicAxesY = y;
            }
        }

        /// <summary>
        /// Controls whether hovering a series shows the info block.
        /// </summary>
        public void ShowInfo(bool value)
        {
            _showInfo = value;
        }

        public void Info(int value, string text)
        {
            InfoText.Text = text;
        }

        /// <summary>
        /// Copies the texts into a StringList and uses them as point labels of the tagged series.
        /// </summary>
        public void CustomLabel(int lineType, string[] labels)
        {
            var strLabels = new StringList();
            foreach (var label in labels)
            {
                strLabels.Add(label);
            }

            Series[lineType].Labels = strLabels;
        }

        /// <summary>
        /// Renders the chart as a TIFF of the given size into a new memory stream, rewound to 0.
        /// The caller owns and disposes the stream.
        /// </summary>
        public Stream GetImage(int width, int height)
        {
            var image = new MemoryStream();
            Chart.Export.Image.TIFF.Height = height;
            Chart.Export.Image.TIFF.Width = width;
            Chart.Export.Image.TIFF.Save(image);
            image.Position = 0;
            return image;
        }

        /// <summary>
        /// Slides each enabled axis pair by exactly one unit toward a point that falls outside it.
        /// For example, bottom (0, 10) and x = 11.5 gives (1, 11), and the point is still outside
        /// until later points push the axis further. The top and right pairs move in the same way
        /// from their own cached extents.
        /// </summary>
        private void UpdateAxes(float x, float y)
        {
            if (_dynamicAxesX)
            {
                var min = _bottomAxes.min;
                var max = _bottomAxes.max;

                if (min > x)
                {
                    min = _bottomAxes.min - 1;
                    max = _bottomAxes.max - 1;
                }

                if (max < x)
                {
                    min = _bottomAxes.min + 1;
                    max = _bottomAxes.max + 1;
                }

                _bottomAxes = (min, max);
                Chart.Axes.Bottom.SetMinMax(_bottomAxes.min, _bottomAxes.max);
                min = _topAxes.min;
                max = _topAxes.max;
                if (min > x)
                {
                    min = _topAxes.min - 1;
                    max = _topAxes.max - 1;
                }

                if (max < x)
                {
                    min = _topAxes.min + 1;
                    max = _topAxes.max + 1;
                }

                _topAxes = (min, max);
                Chart.Axes.Top.SetMinMax(_topAxes.min, _topAxes.max);
            }

            if (_dynamicAxesY)
            {
                var min = _leftAxes.min;
                var max = _leftAxes.max;

                if (min > y)
                {
                    min = _leftAxes.min - 1;
                    max = _leftAxes.max - 1;
                }

                if (max < y)
                {
                    min = _leftAxes.min + 1;
                    max = _leftAxes.max + 1;
                }

                _leftAxes = (min, max);
                Chart.Axes.Left.SetMinMax(_leftAxes.min, _leftAxes.max);

                min = _rightAxes.min;
                max = _rightAxes.max;
                if (min > y)
                {
                    min = _rightAxes.min - 1;
                    max = _rightAxes.max - 1;
                }

                if (max < y)
                {
                    min = _rightAxes.min + 1;
                    max = _rightAxes.max + 1;
                }

                _rightAxes = (min, max);
                Chart.Axes.Right.SetMinMax(_rightAxes.min, _rightAxes.max);
            }
        }

        /// <summary>
        /// A date beyond the window end resets the window to a five-minute span starting at the
        /// current time, whatever the incoming date is.
        /// </summary>
        private void UpdateAxesDate(System.DateTime date)
        {
            if (date.Ticks > _dateAxes.Item2.Ticks)
            {
                _dateAxes = new Tuple<DateTime, DateTime>(DateTime.Now, DateTime.Now.AddMinutes(5));
                Chart.Axes.Bottom.SetMinMax(_dateAxes.Item1, _dateAxes.Item2);
            }
        }

        /// <summary>
        /// Uses the chart's numeric axis indexer to set the label step.
        /// </summary>
        public void UpdateAxesTicks(int axesIndex, double increment)
        {
            Chart.Axes[axesIndex].Increment = increment;
        }

        public void SetBottomIncrement(double increment)
        {
            Chart.AutoRepaint = true;
            Chart.Axes.Bottom.Increment = increment;
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Rebuilds the Items overlay from the bands in Chart.Tools. Each label is centred on the
        /// pixel of its band's midpoint; a band from 2 to 6 is labelled at X = 4. In default mode
        /// the label is lifted 50 pixels; in custom mode it is moved 24 pixels left and lifted by
        /// _offsetBandTextY. Bands with a null label are skipped.
        /// </summary>
        private void BandText()
        {
            Items.Children.Clear();
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;
                    double start = band.StartLine.Value;
                    double end = band.EndLine.Value;
                    if (_bandsText.Count > 0)
                    {
                        int entity = (band.Tag as Tuple<int, Tuple<int, object>>).Item1;
                        if (_bandsText[entity] != null)
                        {
                            if (!_customTextBand)
                            {
                                _bandsText[entity].RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue((end - start) / 2 + start), -50);
                            }
                            else
                            {
                                _bandsText[entity].RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue((end - start) / 2 + start) -24, _offsetBandTextY);
                            }
                            Items.Children.Add(_bandsText[entity]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works only when someone listens and the cursor snapped to a point. It moves the info
        /// block to that point's pixel and the overlay to its X, then passes the snap index as the
        /// sender argument of CursorChange.
        /// </summary>
        private void OnCursorChange(Object sender, CursorChangeEventArgs e)
        {
            if (CursorChange != null && e.SnapPoint >= 0)
            {
                InfoBlock.RenderTransform =
                    new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(e.XValue),
                        Chart.Axes.Left.CalcYPosValue(e.YValue));
                Cursor.RenderTransform = new TranslateTransform(Chart.Axes.Bottom.CalcXPosValue(e.XValue), 0);
                CursorChange(e.SnapPoint, null);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            ChartMouseMove?.Invoke(sender, e);
        }

        /// <summary>
        /// Keeps the chart repainting while a band line is dragged.
        /// </summary>
        private void OnBandDrag(object sender, System.EventArgs e)
        {
            Chart.AutoRepaint = true;
        }

        /// <summary>
        /// Wired to the start line's EndDragLine event, so it runs when a drag of the start line
        /// finishes. It does not refresh the labels.
        /// </summary>
        private void OnBandDragStart(object sender)
        {
            BandDragStart(this, null);
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Wired to the end line's EndDragLine event. It also rebuilds the labels, because the
        /// band's midpoint may have moved.
        /// </summary>
        private void OnBandDragEnd(object sender)
        {
            BandDragEnd(this, null);
            BandText();
            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// With info enabled, shows the block and points the cursor tool at the hovered series, so
        /// snapping follows that series.
        /// </summary>
        private void OnSeriesMouseEnter(object sender, EventArgs e)
        {
            if (_showInfo)
            {
                InfoBlock.Visibility = Visibility.Visible;
                _cursorTool.Series = sender as Series;
            }
        }

        private void OnSeriesMouseLeave(object sender, EventArgs e)
        {
            InfoBlock.Visibility = Visibility.Collapsed;
        }

        private void ClickChart(object sender, MouseEventArgs e)
        {
            if (Click != null) Click(this, e);
        }

        private void RightClickChart(object sender, MouseEventArgs e)
        {
            ChartRightClick?.Invoke(this, e);
        }

        private void DoubleClickChart(object sender, MouseEventArgs e)
        {
            ChartDoubleClick?.Invoke(this, e);
        }

        private void MouseWheelChart(object sender, MouseWheelEventArgs e)
        {
            ChartMouseWheel?.Invoke(sender, e);
        }

        /// <summary>
        /// A series click raises both the general Click and SeriesClick.
        /// </summary>
        private void ClickChartSeries(object sender, Series s, int valueIndex, MouseEventArgs e)
        {
            if (Click != null) Click(this, e);
            SeriesClick?.Invoke(sender, s, valueIndex, e);
        }

        public void SetSliderValue(int value)
        {
            _sliderValue = value;
        }

        /// <summary>
        /// Switches on baseline/recovery editing. UnSetBandPhase6MwtResizable removes the same
        /// three handlers.
        /// </summary>
        public void SetBandPhase6MwtResizable()
        {
            Chart.MouseUp += ChartBand_MouseUp;
            Chart.MouseMove += ChartBand_MouseMove;
            Chart.ClickBackground += ChartBand_ClickBackground;
        }

        public void UnSetBandPhase6MwtResizable()
        {
            Chart.MouseUp -= ChartBand_MouseUp;
            Chart.MouseMove -= ChartBand_MouseMove;
            Chart.ClickBackground -= ChartBand_ClickBackground;
        }

        /// <summary>
        /// Stores the menu captions and switches on sleep-phase editing, which shares
        /// ChartBand_ClickBackground with the baseline/recovery mode.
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
        /// Double-clicking a phase band deletes it at once, without a menu. On empty chart, it
        /// computes a span at the click and opens a menu where each phase item adds a band of that
        /// kind. The cancel item has no handler, so choosing it only closes the menu.
        /// </summary>
        private void ChartBandPhaseSleep_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(sender as TChart);
            var calculatedMousePosition = CalcXValueFromMouse(position.X);

            var listGantt = GetPhaseBands();
            var bandInCursor = GetBandInCursor(listGantt, calculatedMousePosition);
            if (bandInCursor.Item1 != -1)
            {
                // Delete band
                RemoveBand(bandInCursor.Item1, bandInCursor.Item2);
                return;
            }

            var newBandPosition = GetLimitsForNewBandByPosition(calculatedMousePosition);
            _newPhaseBandStartAdd = newBandPosition.Start;
            _newPhaseBandEndAdd = newBandPosition.End;

            ContextMenu cm = new ContextMenu();
            MenuItem cancel = new MenuItem { Header = _cancelResources };
            MenuItem rest = new MenuItem { Header = _restResources };
            rest.Click += AddBandPhaseRest_Click;
            MenuItem exercise = new MenuItem { Header = _exerciseResources };
            exercise.Click += AddBandPhaseExercise_Click;
            MenuItem awake = new MenuItem { Header = _awakeResources };
            awake.Click += AddBandPhaseAwake_Click;
            MenuItem sleep = new MenuItem { Header = _sleepResources };
            sleep.Click += AddBandPhaseSleep_Click;
            cm.Items.Add(cancel);
            cm.Items.Add(rest);
            cm.Items.Add(exercise);
            cm.Items.Add(awake);
            cm.Items.Add(sleep);
            Chart.ContextMenu = cm;
            Chart.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Adds a resting band over the stored span. Its ColorBand lines are not resizable; edges
        /// move through the sleep-phase mouse handlers instead. The empty text leaves it without a
        /// label.
        /// </summary>
        private void AddBandPhaseRest_Click(object sender, RoutedEventArgs e)
        {
            AddBand(new Tuple<int, object>(RestingTag, null), new Tuple<bool, bool>(false, false), _newPhaseBandStartAdd, _newPhaseBandEndAdd, Color.FromRgb(0, 250, 250), Color.FromRgb(0, 250, 250), (int) Axes.Bottom, "", 50);
        }

        private void AddBandPhaseExercise_Click(object sender, RoutedEventArgs e)
        {
            AddBand(new Tuple<int, object>(ExerciseTag, null), new Tuple<bool, bool>(false, false), _newPhaseBandStartAdd, _newPhaseBandEndAdd, Color.FromRgb(250, 170, 50), Color.FromRgb(250, 170, 50), (int) Axes.Bottom, "", 50);
        }

        private void AddBandPhaseAwake_Click(object sender, RoutedEventArgs e)
        {
            AddBand(new Tuple<int, object>(AwakeTag, null), new Tuple<bool, bool>(false, false), _newPhaseBandStartAdd, _newPhaseBandEndAdd, Color.FromRgb(50, 255, 0), Color.FromRgb(50, 255, 0), (int) Axes.Bottom, "", 50);
        }

        private void AddBandPhaseSleep_Click(object sender, RoutedEventArgs e)
        {
            AddBand(new Tuple<int, object>(SleepTag, null), new Tuple<bool, bool>(false, false), _newPhaseBandStartAdd, _newPhaseBandEndAdd, Color.FromRgb(255, 0, 0), Color.FromRgb(255, 0, 0), (int) Axes.Bottom, "", 50);
        }

        /// <summary>
        /// Removes the first band with the given category and entity. The break right after removal
        /// stops the enumeration from continuing over the changed collection. The band's label
        /// entry is kept.
        /// </summary>
        private void RemoveBand(int tag, int entity)
        {
            Chart.AutoRepaint = true;
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;
                    var tagEntity = band.Tag as Tuple<int, Tuple<int, object>>;
                    if (tagEntity.Item2.Item1 == tag && tagEntity.Item1 == entity)
                    {
                        Chart.Tools.Remove(band);
                        _bands.Remove(band);
                        break;
                    }
                }
            }

            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Lists artefact bands as ((category, entity boxed), start, end), sorted by start. The
        /// search methods cast Item1.Item2 back to int to recover the entity.
        /// </summary>
        private List<Tuple<Tuple<int, object>, double, double>> GetArtefactsBands()
        {
            List<Tuple<Tuple<int, object>, double, double>> bands = new List<Tuple<Tuple<int, object>, double, double>>();
            foreach (var tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = (tool as ColorBand);
                    double start = band.Start;
                    double end = band.End;
                    var tag = band.Tag as Tuple<int, Tuple<int, object>>;
                    var currentTag = tag.Item2;
                    if (currentTag.Item1 == ArtefactsTag)
                    {
                        var ret = new Tuple<Tuple<int, object>, double, double>(new Tuple<int, object>(currentTag.Item1, tag.Item1), start, end);
                        bands.Add(ret);
                    }
                }
            }
            bands = bands.OrderBy(x => x.Item2).ToArray().ToList();
            return bands;
        }

        /// <summary>
        /// Same shape as GetArtefactsBands, limited to the four phase tags and sorted by start.
        /// </summary>
        private List<Tuple<Tuple<int, object>, double, double>> GetPhaseBands()
        {
            List<Tuple<Tuple<int, object>, double, double>> bands = new List<Tuple<Tuple<int, object>, double, double>>();
            foreach (var tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = (tool as ColorBand);
                    double start = band.Start;
                    double end = band.End;
                    var tag = band.Tag as Tuple<int, Tuple<int, object>>;
                    var currentTag = tag.Item2;
                    if (currentTag.Item1 == RestingTag || currentTag.Item1 == ExerciseTag
                                                       || currentTag.Item1 == AwakeTag || currentTag.Item1 == SleepTag)
                    {
                        var ret = new Tuple<Tuple<int, object>, double, double>(new Tuple<int, object>(currentTag.Item1, tag.Item1), start, end);
                        bands.Add(ret);
                    }
                }
            }
            bands = bands.OrderBy(x => x.Item2).ToArray().ToList();
            return bands;
        }

        /// <summary>
        /// Binary search over a fresh GetArtefactsBands list for a band edge near xPosition. X
        /// values are scaled by 1000 when the first series spans more than 0.1, and by 10000
        /// otherwise, and the edge must lie within Tolerance of the scaled value. For day-based
        /// dates, that is about ±86 s or ±8.6 s. It returns ((category, entity), (start edge hit,
        /// end edge hit)).
        /// </summary>
        private Tuple<Tuple<int, int>, (bool, bool)> SearchBandArtefactsWithCursor(List<Tuple<Tuple<int, object>, double, double>> bandLists, double xPosition, int min, int max)
        {
            // With no series, it returns a null key; callers treat that as "change nothing".
            if (Chart.Series.Count == 0) return new Tuple<Tuple<int, int>, (bool, bool)>(null, (false, false));
            var listArtefacts = GetArtefactsBands();
            double range = Chart.Series[0].XValues.Range;
            int multiplicator = 10000;
            if (range * 100 > 10) multiplicator = 1000;

            double xMiliPosition = xPosition * multiplicator;

            // The range is exhausted, which also covers an empty list: min 0 and max -1 give (-1,
            // 0) for "no edge".
            if (min > max) return new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(-1, 0), (false, false));
            int middle = ((min + max) / 2);
            // Item2 holds the band start, so a hit here marks the start edge.
            double endOfBandPosition = listArtefacts[middle].Item2 * multiplicator;
            if (endOfBandPosition - Tolerance < xMiliPosition && endOfBandPosition + Tolerance > xMiliPosition)
            {
                return new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(listArtefacts[middle].Item1.Item1, (int)listArtefacts[middle].Item1.Item2), (true, false));
            }

            double startOfBandPosition = listArtefacts[middle].Item3 * multiplicator;
            if (startOfBandPosition - Tolerance < xMiliPosition && startOfBandPosition + Tolerance > xMiliPosition)
            {
                return new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(listArtefacts[middle].Item1.Item1, (int)listArtefacts[middle].Item1.Item2), (false, true));
            }

            // The search narrows on band starts only, which assumes the bands are sorted and do
            // not overlap.
            if (xPosition < listArtefacts[middle].Item2)
            {
                return SearchBandArtefactsWithCursor(listArtefacts, xPosition, min, middle - 1);
            }
            return SearchBandArtefactsWithCursor(listArtefacts, xPosition, middle + 1, max);
        }

        /// <summary>
        /// Same search over a phase list supplied by the caller. It needs at least one series to
        /// read the X range.
        /// </summary>
        private Tuple<Tuple<int, int>, (bool, bool)> SearchBandPhasesWithCursor(List<Tuple<Tuple<int, object>, double, double>> listBand, double key, int min, int max)
        {
            double range = Chart.Series[0].XValues.Range;
            int multiplicator = 10000;
            if (range * 100 > 10) multiplicator = 1000;

            double keyMili = key * multiplicator;

            if (min > max) return new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(-1, 0), (false, false));
            int middle = ((min + max) / 2);
            double endOfBandPosition = listBand[middle].Item2 * multiplicator;
            if (endOfBandPosition - Tolerance < keyMili && endOfBandPosition + Tolerance > keyMili)
            {
                return new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(listBand[middle].Item1.Item1, (int)listBand[middle].Item1.Item2), (true, false));
            }

            double startOfBandPosition = listBand[middle].Item3 * multiplicator;
            if (startOfBandPosition - Tolerance < keyMili && startOfBandPosition + Tolerance > keyMili)
            {
                return new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(listBand[middle].Item1.Item1, (int)listBand[middle].Item1.Item2), (false, true));
            }

            if (key < listBand[middle].Item2)
            {
                return SearchBandPhasesWithCursor(listBand, key, min, middle - 1);
            }
            return SearchBandPhasesWithCursor(listBand, key, middle + 1, max);
        }

        /// <summary>
        /// Linear recursive scan that returns (category, entity) of the first band whose span
        /// contains key, with both ends included, or (-1, 0) when none does.
        /// </summary>
        private Tuple<int, int> GetBandInCursor(List<Tuple<Tuple<int, object>, double, double>> listBand, double key, int index = 0)
        {
            if (index == listBand.Count()) return new Tuple<int, int>(-1, 0);
            if (listBand[index].Item2 <= key && key <= listBand[index].Item3)
            {
                return new Tuple<int, int>(listBand[index].Item1.Item1, (int)listBand[index].Item1.Item2);
            }
            return GetBandInCursor(listBand, key, index + 1);
        }

        /// <summary>
        /// Binary search with a fixed ×10000 scale, so an edge matches within ±0.0001 axis units.
        /// It returns the category tag and which edge was hit, and needs listBand sorted by start.
        /// </summary>
        private Tuple<int, Tuple<bool, bool>> SearchBandWithCursor(List<((int, object), double, double)> listBand, double key, int min, int max)
        {
            double keyMili = key * 10000;
            if (min > max) return new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
            int middle = ((min + max) / 2);
            double endOfBandPosition = listBand[middle].Item2 * 10000;
            if (endOfBandPosition - 1 < keyMili && endOfBandPosition + 1 > keyMili)
            {
                return new Tuple<int, Tuple<bool, bool>>(listBand[middle].Item1.Item1, new Tuple<bool, bool>(true, false));
            }

            double startOfBandPosition = listBand[middle].Item3 * 10000;
            if (startOfBandPosition - 1 < keyMili && startOfBandPosition + 1 > keyMili)
            {
                return new Tuple<int, Tuple<bool, bool>>(listBand[middle].Item1.Item1, new Tuple<bool, bool>(false, true));
            }

            if (key < listBand[middle].Item2)
            {
                return SearchBandWithCursor(listBand, key, min, middle - 1);
            }
            return SearchBandWithCursor(listBand, key, middle + 1, max);
        }

        /// <summary>
        /// Edge search over GetGanttBands entries (tag, (start, end)), which are sorted by start.
        /// Unlike the band searches, it narrows by comparing key against the gantt's end.
        /// </summary>
        private Tuple<int, Tuple<bool, bool>> SearchGanttWithCursor(List<Tuple<int, Tuple<double, double>>> listGantt, double key, int min, int max)
        {
            double keyMili = key * 10000;
            if (min > max) return new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
            int middle = ((min + max) / 2);
            double endOfGanttPosition = listGantt[middle].Item2.Item1 * 10000;
            if (endOfGanttPosition - 1 < keyMili && endOfGanttPosition + 1 > keyMili)
            {
                return new Tuple<int, Tuple<bool, bool>>(listGantt[middle].Item1, new Tuple<bool, bool>(true, false));
            }

            double startOfGanttPosition = listGantt[middle].Item2.Item2 * 10000;
            if (startOfGanttPosition - 1 < keyMili && startOfGanttPosition + 1 > keyMili)
            {
                return new Tuple<int, Tuple<bool, bool>>(listGantt[middle].Item1, new Tuple<bool, bool>(false, true));
            }

            if (key < listGantt[middle].Item2.Item2)
            {
                return SearchGanttWithCursor(listGantt, key, min, middle - 1);
            }
            return SearchGanttWithCursor(listGantt, key, middle + 1, max);
        }

        /// <summary>
        /// Turns a hovered, draggable edge into an active drag. Clicks elsewhere leave _isDragging
        /// unchanged.
        /// </summary>
        private void ChartBand_ClickBackground(object sender, MouseEventArgs e)
        {
            if (_allowDrag)
            {
                _isDragging = true;
            }
        }

        /// <summary>
        /// tagIndex counts every tool, band or not, so Chart.Tools[tagIndex] is the matching band.
        /// Depending on the flag pair, the start or the end of the exact (category, entity) band is
        /// set, and the search stops there.
        /// </summary>
        private void SetBandArtefactValue(Tuple<Tuple<int, int>, (bool, bool)> artefactsTag, double newValue)
        {
            int tagIndex = 0;
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var tag = (tool as ColorBand).Tag as Tuple<int, Tuple<int, object>>;
                    if (tag.Item2.Item1 == artefactsTag.Item1.Item1 && tag.Item1 == artefactsTag.Item1.Item2)
                    {
                        if (artefactsTag.Item2.Item1)
                        {
                            (Chart.Tools[tagIndex] as ColorBand).Start = newValue;
                            break;
                        }
                        else if (artefactsTag.Item2.Item2)
                        {
                            (Chart.Tools[tagIndex] as ColorBand).End = newValue;
                            break;
                        }
                    }
                }
                tagIndex++;
            }
        }

        /// <summary>
        /// Same as SetBandArtefactValue, for the sleep-phase drag target.
        /// </summary>
        private void SetBandPhaseValue(Tuple<Tuple<int, int>, (bool, bool)> artefactsTag, double newValue)
        {
            int tagIndex = 0;
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var tag = (tool as ColorBand).Tag as Tuple<int, Tuple<int, object>>;
                    if (tag.Item2.Item1 == artefactsTag.Item1.Item1 && tag.Item1 == artefactsTag.Item1.Item2)
                    {
                        if (artefactsTag.Item2.Item1)
                        {
                            (Chart.Tools[tagIndex] as ColorBand).Start = newValue;
                            break;
                        }
                        else if (artefactsTag.Item2.Item2)
                        {
                            (Chart.Tools[tagIndex] as ColorBand).End = newValue;
                            break;
                        }
                    }
                }
                tagIndex++;
            }
        }

        /// <summary>
        /// Matches on the category tag alone, so it moves the first band with that tag.
        /// Gantt-linked bands use the gantt tag as category, which is how gantt moves reach their
        /// band.
        /// </summary>
        private void SetBandValue(Tuple<int, Tuple<bool, bool>> phaseTag, double newValue)
        {
            int tagIndex = 0;
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var tag = (tool as ColorBand).Tag as Tuple<int, Tuple<int, object>>;
                    if (tag.Item2.Item1 == phaseTag.Item1)
                    {
                        if (phaseTag.Item2.Item1)
                        {
                            (Chart.Tools[tagIndex] as ColorBand).Start = newValue;
                            break;
                        }
                        else if (phaseTag.Item2.Item2)
                        {
                            (Chart.Tools[tagIndex] as ColorBand).End = newValue;
                            break;
                        }
                    }
                }
                tagIndex++;
            }
        }

        /// <summary>
        /// During a drag, the edge follows the mouse only inside the limits. Otherwise the handler
        /// checks whether the mouse is over a movable edge: the end of the baseline band or the
        /// start of the recovery band.
        /// </summary>
        private void ChartBand_MouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(sender as TChart);
            var calculatedMousePosition = CalcXValueFromMouse(position.X);

            if (_isDragging)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = Cursors.SizeWE;
                this.Cursor.Cursor = Cursors.SizeWE;
                if (calculatedMousePosition >= _limitDragMin && calculatedMousePosition <= _limitDragMax)
                {
                    SetBandValue(_phaseDrag, calculatedMousePosition);
                }
            }
            else
            {
                var listBand = GetBands();
                var searchPosition = SearchBandWithCursor(listBand, calculatedMousePosition, 0, _bands.Count - 1);
                if (searchPosition.Item1 != -1)
                {
                    if ((searchPosition.Item1 == BaselineTag) && searchPosition.Item2.Item2)
                    {
                        Chart.Cursor = Cursors.SizeWE;
                        Cursor.Cursor = Cursors.SizeWE;
                        _allowDrag = true;
                        Chart.AutoRepaint = false;
                        _phaseDrag = searchPosition;
                        // The baseline end may move from 5 samples after the baseline start to 5
                        // samples before the recovery start. If the baseline starts at sample 100,
                        // the lower limit is the X value at sample 105.
                        _limitDragMin = GetSeriesValueLimitX(GetMinBand(searchPosition.Item1), 5);
                        _limitDragMax = GetSeriesValueLimitX(GetMinBand((int) RecoveryTag), -5);
                        return;
                    }

                    if ((searchPosition.Item1 == RecoveryTag) && searchPosition.Item2.Item1)
                    {
                        Chart.Cursor = Cursors.SizeWE;
                        Cursor.Cursor = Cursors.SizeWE;
                        _allowDrag = true;
                        Chart.AutoRepaint = false;
                        _phaseDrag = searchPosition;
                        // The recovery start may move from 5 samples after the baseline end to 5
                        // samples before the recovery end.
                        _limitDragMin = GetSeriesValueLimitX(GetMaxBand((int) BaselineTag), 5);
                        _limitDragMax = GetSeriesValueLimitX(GetMaxBand(searchPosition.Item1), -5);
                        return;
                    }

                    _allowDrag = false;
                    Chart.AutoRepaint = true;
                    _phaseDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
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
        /// Finds the dragged band's position and start. Each other band that ends before that start
        /// must stay below positionValue, and every other band must stay above it. With the dragged
        /// band starting at 10, a band 2..5 rejects position 4 and a band 15..20 rejects position
        /// 16.
        /// </summary>
        private bool ValueOverlapsOtherBand(Tuple<Tuple<int, int>, (bool, bool)> artefactsTag, double positionValue)
        {
            int tagIndex = 0;
            double valueOut = 0;
            foreach (Tool tool in Chart.Tools)
            {
                var band = tool as ColorBand;
                if (band != null)
                {
                    var tag = band.Tag as Tuple<int, Tuple<int, object>>;
                    if (tag.Item2.Item1 == artefactsTag.Item1.Item1 && tag.Item1 == artefactsTag.Item1.Item2)
                    {
                        valueOut = (Chart.Tools[tagIndex] as ColorBand).Start;
                        break;
                    }
                }

                tagIndex++;
            }

            for (int i = 0; i < Chart.Tools.Count; i++)
            {
                if (i != tagIndex)
                {
                    var band = Chart.Tools[i] as ColorBand;
                    if (band != null)
                    {
                        var isLess = band.End < valueOut;
                        if (isLess)
                        {
                            if (positionValue < band.End)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            if (positionValue > band.Start)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// During a drag, the edge follows the mouse inside the series' X range unless it would run
        /// into another band. Otherwise either edge of any phase band becomes draggable.
        /// </summary>
        private void ChartBandPhaseSleep_MouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(sender as TChart);
            var calculatedMousePosition = CalcXValueFromMouse(position.X);

            if (_isDragging)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = Cursors.SizeWE;
                this.Cursor.Cursor = Cursors.SizeWE;
                if (calculatedMousePosition >= _limitDragMin && calculatedMousePosition <= _limitDragMax && !ValueOverlapsOtherBand(_sleepPhaseDrag, calculatedMousePosition))
                {
                    SetBandPhaseValue(_sleepPhaseDrag, calculatedMousePosition);
                }
            }
            else
            {
                var listBand = GetPhaseBands();

                var searchPosition = SearchBandPhasesWithCursor(listBand, calculatedMousePosition, 0, listBand.Count - 1);
                if (searchPosition.Item1.Item1 != -1)
                {
                    var totalCount = Chart.Series[0].XValues.Value.Length;
                    // With offset 0, GetSeriesValueLimitX returns the sample itself, so the limits
                    // are the first and last X values of the first series.
                    _limitDragMin = GetSeriesValueLimitX(Chart.Series[0].XValues.Value[0], 0);
                    _limitDragMax = GetSeriesValueLimitX(Chart.Series[0].XValues.Value[totalCount - 1], 0);
                    Chart.Cursor = Cursors.SizeWE;
                    this.Cursor.Cursor = Cursors.SizeWE;
                    _allowDrag = true;
                    Chart.AutoRepaint = false;
                    _sleepPhaseDrag = searchPosition;
                }
                else
                {
                    Chart.Cursor = Cursors.Arrow;
                    this.Cursor.Cursor = Cursors.Arrow;
                    _allowDrag = false;
                    Chart.AutoRepaint = true;
                    _sleepPhaseDrag = new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(0, 0), (false, false));
                }
            }
        }

        /// <summary>
        /// Returns the start of the first band with category tagKey, restricted to one entity when
        /// entityCounter is not -1, or 0 when none matches.
        /// </summary>
        private double GetMinBand(int tagKey, int entityCounter = -1)
        {
            foreach (Tool tool in Chart.Tools)
            {
                var band = tool as ColorBand;
                if (band != null)
                {
                    var tag = band.Tag as Tuple<int, Tuple<int, object>>;
                    var currentTag = tag.Item2;
                    if (currentTag.Item1 == tagKey && entityCounter == -1)
                    {
                        return band.Start;
                    }

                    if (currentTag.Item1 == tagKey && tag.Item1 == entityCounter)
                    {
                        return band.Start;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Mirror of GetMinBand that returns the band's end.
        /// </summary>
        private double GetMaxBand(int tagKey, int entityCounter = -1)
        {
            foreach (Tool tool in Chart.Tools)
            {
                var band = tool as ColorBand;
                if (band != null)
                {
                    var tag = band.Tag as Tuple<int, Tuple<int, object>>;
                    var currentTag = tag.Item2;
                    if (currentTag.Item1 == tagKey && entityCounter == -1)
                    {
                        return band.End;
                    }

                    if (currentTag.Item1 == tagKey && tag.Item1 == entityCounter)
                    {
                        return band.End;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns a window of limitIndex samples on each side of the first sample at or above
        /// value, where limitIndex is 2.5 % of the point count. With 1000 points the limit is 25,
        /// so a value at index 400 gives X[375]..X[425]. Near the ends, the window is one-sided:
        /// X[i]..X[i+50] or X[i-50]..X[i]. Under 40 points the limit is 0 and the window has zero
        /// width.
        /// </summary>
        private Tuple<double, double> GetSeriesValueRange(double value, int indexSeries = 0)
        {
            int limitIndex = GetLimitBasedOnDuration();
            int index = 0;
            double start = 0;
            double end = 0;
            foreach (var x in Chart.Series[indexSeries].XValues.Value)
            {
                if (value <= x)
                {
                    if (index > limitIndex - 1 &&
                        index < Chart.Series[indexSeries].XValues.Value.Count() - limitIndex)
                    {
                        start = Chart.Series[indexSeries].XValues.Value[index - limitIndex];
                        end = Chart.Series[indexSeries].XValues.Value[index + limitIndex];
                        break;
                    }
                    else if (index < limitIndex)
                    {
                        start = Chart.Series[indexSeries].XValues.Value[index];
                        end = Chart.Series[indexSeries].XValues.Value[index + (limitIndex * 2)];
                        break;
                    }
                    else if (index > Chart.Series[indexSeries].XValues.Value.Count() - limitIndex)
                    {
                        start = Chart.Series[indexSeries].XValues.Value[index - (limitIndex * 2)];
                        end = Chart.Series[indexSeries].XValues.Value[index];
                        break;
                    }
                }

                index++;
            }

            // (0, 0) means no sample reached value.
            return new Tuple<double, double>(start, end);
        }

        /// <summary>
        /// The new band is 5 % of the visible X range wide and centred on position, clipped by
        /// neighbouring bands and the axis ends. With axis 0..100 and position 50, the span is
        /// 47.5..52.5. A band ending at 49 shifts it to 49..54, and a band starting at 52 then cuts
        /// it to 49..52.
        /// </summary>
        private (double Start, double End) GetLimitsForNewBandByPosition(double position)
        {
            var chartLimitLeft = Chart.Axes.Bottom.Minimum;
            var chartLimitRight = Chart.Axes.Bottom.Maximum;
            var proportionalMargin = (chartLimitRight - chartLimitLeft) * 0.05;
            var start = position - (proportionalMargin / 2);
            var end = position + (proportionalMargin / 2);
            for (int i = 0; i < Chart.Tools.Count; i++)
            {
                ColorBand band = Chart.Tools[i] as ColorBand;
                if (band != null)
                {
                    if (band.End < position && band.End > chartLimitLeft)
                    {
                        chartLimitLeft = band.End;
                    }

                    if (band.Start > position && band.Start < chartLimitRight)
                    {
                        chartLimitRight = band.Start;
                    }
                }
            }

            if (start < chartLimitLeft)
            {
                start = chartLimitLeft;
                end = start + proportionalMargin;
            }

            if (end > chartLimitRight)
            {
                end = chartLimitRight;
            }

            return (start, end);
        }

        /// <summary>
        /// 2.5 % of the first series' point count, truncated. 39 points give 0.
        /// </summary>
        private int GetLimitBasedOnDuration(int indexSeries = 0)
        {
            return (int) ((Chart.Series[indexSeries].XValues.Count) * 0.025);
        }

        /// <summary>
        /// Returns the X value offsetIndex samples from the first sample at or above value, or that
        /// sample itself when the offset leaves the array or the match is at index 0. Returns 0
        /// when value lies beyond every sample.
        /// </summary>
        private double GetSeriesValueLimitX(double value, int offsetIndex, int indexSeries = 0)
        {
            int index = 0;
            foreach (var x in Chart.Series[indexSeries].XValues.Value)
            {
                if (value <= x)
                {
                    if (index + offsetIndex < Chart.Series[indexSeries].XValues.Value.Count() && index + offsetIndex >= 0 && index != 0)
                        return Chart.Series[indexSeries].XValues.Value[index + offsetIndex];
                    else
                        return Chart.Series[indexSeries].XValues.Value[index];
                }

                index++;
            }

            return 0;
        }

        /// <summary>
        /// After a drag, reports the new start and end of the first band in the dragged category
        /// through OnResizeBand, then resets the drag state.
        /// </summary>
        private void ChartBand_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                _allowDrag = false;
                var start = GetMinBand(_phaseDrag.Item1);
                var end = GetMaxBand(_phaseDrag.Item1);
                OnResizeBand?.Invoke(sender, new Tuple<int, Tuple<double, double>>(_phaseDrag.Item1, new Tuple<double, double>(start, end)));
            }

            _isDragging = false;
            _phaseDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
        }

        /// <summary>
        /// A right-click on a phase band opens a delete/change menu and remembers the band. A
        /// right-click elsewhere closes any menu. Any other button closes the menu and, after a
        /// drag, reports the exact band's span with its category tag through OnResizeBand.
        /// </summary>
        private void ChartBandPhaseSleep_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                var position = e.GetPosition(sender as TChart);
                var calculatedMousePosition = CalcXValueFromMouse(position.X);

                var listGantt = GetPhaseBands();
                var bandInCursor = GetBandInCursor(listGantt, calculatedMousePosition);
                if (bandInCursor.Item1 != -1)
                {
                    ContextMenu cm = new ContextMenu();
                    MenuItem delete = new MenuItem { Header = _deleteResources };
                    delete.Click += DeleteItem_Click;
                    MenuItem rest = new MenuItem { Header = _restResources };
                    rest.Click += ChangeBandPhaseToRest_Click;
                    MenuItem exercise = new MenuItem { Header = _exerciseResources };
                    exercise.Click += ChangeBandPhaseToExercise_Click;
                    MenuItem awake = new MenuItem { Header = _awakeResources };
                    awake.Click += ChangeBandPhaseToAwake_Click;
                    MenuItem sleep = new MenuItem { Header = _sleepResources };
                    sleep.Click += ChangeBandPhaseToSleep_Click;
                    cm.Items.Add(delete);
                    cm.Items.Add(rest);
                    cm.Items.Add(exercise);
                    cm.Items.Add(awake);
                    cm.Items.Add(sleep);
                    Chart.ContextMenu = cm;
                    Chart.ContextMenu.IsOpen = true;
                    _bandToBeRemove = bandInCursor;
                }
                else
                {
                    if (Chart.ContextMenu != null)
                    {
                        Chart.ContextMenu.IsOpen = false;
                        Chart.ContextMenu = null;
                    }
                }
            }
            else
            {
                if (Chart.ContextMenu != null)
                {
                    Chart.ContextMenu.IsOpen = false;
                    Chart.ContextMenu = null;
                }

                if (_isDragging)
                {
                    _allowDrag = false;
                    var start = GetMinBand(_sleepPhaseDrag.Item1.Item1, _sleepPhaseDrag.Item1.Item2);
                    var end = GetMaxBand(_sleepPhaseDrag.Item1.Item1, _sleepPhaseDrag.Item1.Item2);
                    OnResizeBand?.Invoke(sender, new Tuple<int, Tuple<double, double>>(_sleepPhaseDrag.Item1.Item1, new Tuple<double, double>(start, end)));
                }

                _isDragging = false;
                _sleepPhaseDrag = new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(0, 0), (false, false));
            }
        }

        /// <summary>
        /// The rest item maps to PhaseType.Baseline, which ChangeBandTag turns into RestingTag.
        /// </summary>
        private void ChangeBandPhaseToRest_Click(object sender, RoutedEventArgs e)
        {
            ChangeBandTag(_bandToBeRemove.Item1, _bandToBeRemove.Item2, PhaseType.Baseline);
        }

        private void ChangeBandPhaseToExercise_Click(object sender, RoutedEventArgs e)
        {
            ChangeBandTag(_bandToBeRemove.Item1, _bandToBeRemove.Item2, PhaseType.Exercise);
        }

        private void ChangeBandPhaseToAwake_Click(object sender, RoutedEventArgs e)
        {
            ChangeBandTag(_bandToBeRemove.Item1, _bandToBeRemove.Item2, PhaseType.Awake);
        }

        private void ChangeBandPhaseToSleep_Click(object sender, RoutedEventArgs e)
        {
            ChangeBandTag(_bandToBeRemove.Item1, _bandToBeRemove.Item2, PhaseType.Sleep);
        }

        /// <summary>
        /// Replaces the band with a new band of the same span, colour-coded for the phase. The new
        /// band gets a new entity number and no label. Any phase type not listed falls back to
        /// resting.
        /// </summary>
        private void ChangeBandTag(int tag, int entity, PhaseType phaseType)
        {
            int newTag = RestingTag;
            Color color = Color.FromRgb(0, 250, 250);
            switch (phaseType)
            {
                case PhaseType.Baseline:
                {
                    newTag = RestingTag;
                    color = Color.FromRgb(0, 250, 250);
                    break;
                }
                case PhaseType.Exercise:
                {
                    newTag = ExerciseTag;
                    color = Color.FromRgb(250, 170, 50);
                    break;
                }
                case PhaseType.Awake:
                {
                    newTag = AwakeTag;
                    color = Color.FromRgb(50, 255, 0);
                    break;
                }
                case PhaseType.Sleep:
                {
                    newTag = SleepTag;
                    color = Color.FromRgb(255, 0, 0);
                    break;
                }
            }

            Chart.AutoRepaint = true;
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;
                    var tagEntity = band.Tag as Tuple<int, Tuple<int, object>>;
                    if (tagEntity.Item2.Item1 == tag && tagEntity.Item1 == entity)
                    {
                        Chart.Tools.Remove(band);
                        _bands.Remove(band);
                        AddBand(new Tuple<int, object>(newTag, null), new Tuple<bool, bool>(false, false), band.Start, band.End, color, color, (int)Axes.Bottom, "", 50);
                        break;
                    }
                }
            }

            Chart.AutoRepaint = false;
        }

        /// <summary>
        /// Switches on artefact editing with its own handlers; UnSetBandArtefactsResizable removes
        /// them.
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
        /// Double-clicking an artefact band removes it. On empty chart, a black band is added over
        /// the sample window that GetSeriesValueRange builds around the click.
        /// </summary>
        private void ChartBandArtefacts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var position = e.GetPosition(sender as TChart);
            var calculatedMousePosition = CalcXValueFromMouse(position.X);
            var seriesValueRange = GetSeriesValueRange(calculatedMousePosition);
            var listGantt = GetArtefactsBands();
            var bandInCursor = GetBandInCursor(listGantt, calculatedMousePosition);
            if (bandInCursor.Item1 != -1)
            {
                // Delete band
                RemoveArtefactBand(bandInCursor.Item1, bandInCursor.Item2);
            }
            else
            {
                AddBand(new Tuple<int, object>(_artifactTag, null), new Tuple<bool, bool>(false, false), seriesValueRange.Item1, seriesValueRange.Item2, Color.FromRgb(0, 0, 0), Color.FromRgb(0, 0, 0), (int) Axes.Bottom, "", 50);
            }
        }

        /// <summary>
        /// Same removal as RemoveBand(int, int); both the artefact and sleep-phase delete menus
        /// reach it through DeleteItem_Click.
        /// </summary>
        private void RemoveArtefactBand(int tag, int entity)
        {
            Chart.AutoRepaint = true;
            foreach (Tool tool in Chart.Tools)
            {
                if (tool is ColorBand)
                {
                    var band = tool as ColorBand;
                    var tagEntity = band.Tag as Tuple<int, Tuple<int, object>>;
                    if (tagEntity.Item2.Item1 == tag && tagEntity.Item1 == entity)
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

        private void ChartBandArtefacts_ClickBackground(object sender, MouseEventArgs e)
        {
            if (_allowDrag)
            {
                _isDragging = true;
            }
        }

        /// <summary>
        /// During a drag, the edge follows the mouse inside its limits unless it would overlap
        /// another band. A start edge may move from the axis minimum up to the band's end; an end
        /// edge may move from the band's start up to the axis maximum. Without series the search
        /// returns a null key and the state is left as it was.
        /// </summary>
        private void ChartBandArtefacts_MouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(sender as TChart);
            var calculatedMousePosition = CalcXValueFromMouse(position.X);

            if (_isDragging)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = Cursors.SizeWE;
                this.Cursor.Cursor = Cursors.SizeWE;
                if (calculatedMousePosition >= _limitDragMin && calculatedMousePosition <= _limitDragMax &&
                    !ValueOverlapsOtherBand(_artefactsDrag, calculatedMousePosition))
                {
                    SetBandArtefactValue(_artefactsDrag, calculatedMousePosition);
                }
            }
            else
            {
                var listArtifacts = GetArtefactsBands();
                var overPhase = SearchBandArtefactsWithCursor(listArtifacts, calculatedMousePosition, 0, listArtifacts.Count - 1);
                if (overPhase.Item1 != null)
                {
                    if (overPhase.Item1.Item1 != -1)
                    {
                        var currentMaxSelected = listArtifacts.FirstOrDefault(x => x.Item1.Item1 == overPhase.Item1.Item1 && (int)x.Item1.Item2 == overPhase.Item1.Item2);

                        if (overPhase.Item2.Item1)
                        {
                            _limitDragMin = Chart.Axes.Bottom.Minimum;
                            _limitDragMax = currentMaxSelected.Item3;
                        }

                        if (overPhase.Item2.Item2)
                        {
                            _limitDragMin = currentMaxSelected.Item2;
                            _limitDragMax = Chart.Axes.Bottom.Maximum;
                        }

                        Chart.Cursor = Cursors.SizeWE;
                        this.Cursor.Cursor = Cursors.SizeWE;
                        _allowDrag = true;
                        Chart.AutoRepaint = false;
                        _artefactsDrag = overPhase;
                    }
                    else
                    {
                        Chart.Cursor = Cursors.Arrow;
                        this.Cursor.Cursor = Cursors.Arrow;
                        _allowDrag = false;
                        Chart.AutoRepaint = true;
                        _artefactsDrag = new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(0, 0), (false, false));
                    }
                }
            }
        }

        /// <summary>
        /// Artefact counterpart of ChartBandPhaseSleep_MouseUp, with a delete-only menu, and it
        /// reports through OnResizeArtefacts.
        /// </summary>
        private void ChartBandArtefacts_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                var position = e.GetPosition(sender as TChart);
                var calculatedMousePosition = CalcXValueFromMouse(position.X);

                var listGantt = GetArtefactsBands();
                var bandInCursor = GetBandInCursor(listGantt, calculatedMousePosition);
                if (bandInCursor.Item1 != -1)
                {
                    ContextMenu cm = new ContextMenu();
                    MenuItem delete = new MenuItem { Header = _deleteResources };
                    delete.Click += DeleteItem_Click;
                    cm.Items.Add(delete);
                    Chart.ContextMenu = cm;
                    Chart.ContextMenu.IsOpen = true;
                    _bandToBeRemove = bandInCursor;
                }
                else
                {
                    if (Chart.ContextMenu != null)
                    {
                        Chart.ContextMenu.IsOpen = false;
                        Chart.ContextMenu = null;
                    }
                }
            }
            else
            {
                if (Chart.ContextMenu != null)
                {
                    Chart.ContextMenu.IsOpen = false;
                    Chart.ContextMenu = null;
                }

                if (_isDragging)
                {
                    _allowDrag = false;
                    var start = GetMinBand(_artefactsDrag.Item1.Item1, _artefactsDrag.Item1.Item2);
                    var end = GetMaxBand(_artefactsDrag.Item1.Item1, _artefactsDrag.Item1.Item2);
                    OnResizeArtefacts?.Invoke(sender, new Tuple<int, Tuple<double, double>>(_artefactsDrag.Item1.Item1, new Tuple<double, double>(start, end)));
                }

                _isDragging = false;
                _artefactsDrag = new Tuple<Tuple<int, int>, (bool, bool)>(new Tuple<int, int>(0, 0), (false, false));
            }
        }

        /// <summary>
        /// Removes the remembered band and unhooks this handler from the menu's first item, which
        /// is the delete item in every menu that uses it, before discarding the menu.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            RemoveArtefactBand(_bandToBeRemove.Item1, _bandToBeRemove.Item2);
            ((Chart.ContextMenu.Items[0] as MenuItem)).Click -= DeleteItem_Click;
            Chart.ContextMenu.IsOpen = false;
            Chart.ContextMenu = null;
        }

        /// <summary>
        /// With deletion disabled, the caption is null, which makes ChartGantt_MouseUp skip the
        /// delete menu. Double-click handling is optional.
        /// </summary>
        public void SetGanttResizable(string deleteString, bool isDoubleClickAllowed = true, bool isDeleteAllowed = true)
        {
            _deleteResources = isDeleteAllowed ? deleteString : null;
            Chart.MouseUp += ChartGantt_MouseUp;
            Chart.MouseMove += ChartGantt_MouseMove;
            Chart.ClickBackground += ChartGantt_ClickBackground;
            if (isDoubleClickAllowed)
            {
                Chart.MouseDoubleClick += ChartGantt_MouseDoubleClick;
            }
        }

        /// <summary>
        /// True when value lies strictly inside the first bar of any tracked gantt.
        /// </summary>
        private bool ExistGanttInValue(double value)
        {
            foreach (int tag in _ganttTag)
            {
                var serie = Series[tag] as Gantt;
                if (serie.StartValues[0] < value && serie.EndValues[0] > value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the smallest non-negative tag not yet taken and places a bar of ±10 % of the
        /// visible range around the last double-click, at Y 25. With a visible range of 1.0, the
        /// bar spans _mouseValue ± 0.1.
        /// </summary>
        public void AddGanttFromMouse(string text)
        {
            int newTag = 0;
            while (_ganttTag.Contains(newTag))
            {
                newTag++;
            }

            double limit = ((Chart.Axes.Bottom.Maximum - Chart.Axes.Bottom.Minimum) * 0.1);
            AddCustomGantt(newTag, (int) Axes.Left, false);
            AddGanttPoint(newTag, DateTime.FromOADate(_mouseValue - limit), DateTime.FromOADate(_mouseValue + limit), 25, text);
        }

        /// <summary>
        /// A ganttPhaseId of 0 asks for a new negative id one below the smallest tag, or below 0.
        /// Tags {-2, 3} give -3, tags {4, 5} give -1, and no tags give -1. The bar starts at the
        /// last double-click, is 10 % of the visible range long, and sits at Y 0.
        /// </summary>
        public void AddGanttFromMouseByTag(string text, int ganttPhaseId, Color bandColor, int yBandOffset, object objectToRefer = null)
        {
            if (ganttPhaseId == 0)
            {
                int minValue = ((IEnumerable<int>)_ganttTag).OrderBy(i => i).FirstOrDefault();
                if (minValue > 0)
                {
                    minValue = 0;
                }

                ganttPhaseId = minValue - 1;
            }

            double limit = ((Chart.Axes.Bottom.Maximum - Chart.Axes.Bottom.Minimum) * 0.1);
            AddCustomGantt(ganttPhaseId, (int)Axes.Left, false, false, bandColor, objectToRefer);
            AddGanttPoint(ganttPhaseId, DateTime.FromOADate(_mouseValue), DateTime.FromOADate(_mouseValue + limit), 0, text, yBandOffset, bandColor);
        }

        /// <summary>
        /// Records the clicked X for the AddGanttFromMouse methods. ChartDoubleClick is raised only
        /// on free space, so a listener can add a gantt there.
        /// </summary>
        private void ChartGantt_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(sender as TChart);
            _mouseValue = CalcXValueFromMouse(position.X);
            if (!ExistGanttInValue(_mouseValue))
            {
                ChartDoubleClick?.Invoke(this, e);
            }
        }

        /// <summary>
        /// A right-click on a gantt opens a delete menu, if deletion is allowed, and remembers the
        /// tag, which also pauses gantt mouse moves. A right-click elsewhere closes the menu and
        /// clears the tag. Other buttons end any resize or shift.
        /// </summary>
        private void ChartGantt_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                var position = e.GetPosition(sender as TChart);
                var calculatedMousePosition = CalcXValueFromMouse(position.X);

                var ganttTag = GetTagGanttFromValue(calculatedMousePosition);
                if (ganttTag != -1)
                {
                    if (string.IsNullOrWhiteSpace(_deleteResources))
                    {
                        return;
                    }

                    ContextMenu cm = new ContextMenu();
                    MenuItem delete = new MenuItem { Header = _deleteResources };
                    delete.Click += DeleteOxygen_Click;
                    cm.Items.Add(delete);
                    Chart.ContextMenu = cm;
                    Chart.ContextMenu.IsOpen = true;
                    _tagGanttToBeRemove = ganttTag;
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
            else
            {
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
        /// Empties the gantt's points, forgets its tag, then removes its linked band, whose
        /// category tag equals the gantt tag. The pending tag and shift flag are reset only when
        /// that band is found.
        /// </summary>
        private void DeleteOxygen_Click(object sender, RoutedEventArgs e)
        {
            {
                var serie = Series[_tagGanttToBeRemove] as Gantt;
                serie?.Clear();
                Series.Remove(_tagGanttToBeRemove);
                _ganttTag.Remove(_tagGanttToBeRemove);
                foreach (Tool tool in Chart.Tools)
                {
                    if (tool is ColorBand)
                    {
                        var band = tool as ColorBand;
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
        }

        /// <summary>
        /// Returns (tag, (MinXValue, MaxXValue)) for every tracked gantt, sorted by start, which is
        /// the order SearchGanttWithCursor relies on.
        /// </summary>
        public List<Tuple<int, Tuple<double, double>>> GetGanttBands()
        {
            var bands = new List<Tuple<int, Tuple<double, double>>>();
            foreach (int tag in _ganttTag)
            {
                var ret = new Tuple<int, Tuple<double, double>>(tag,
                    new Tuple<double, double>((Series[tag] as Gantt).MinXValue(), (Series[tag] as Gantt).MaxXValue()));
                bands.Add(ret);
            }

            return bands.OrderBy(x => x.Item2.Item1).ToList();
        }

        /// <summary>
        /// Same as GetGanttBands, plus each series' Tag as set by AddCustomGantt.
        /// </summary>
        public List<Tuple<int, Tuple<double, double>, object>> GetGanttBandsWithRelatedObject()
        {
            var bands = new List<Tuple<int, Tuple<double, double>, object>>();
            foreach (int tag in _ganttTag)
            {
                var ret = new Tuple<int, Tuple<double, double>, object>(tag, new Tuple<double, double>((Series[tag] as Gantt).MinXValue(), (Series[tag] as Gantt).MaxXValue()), (Series[tag] as Gantt).Tag);
                bands.Add(ret);
            }

            return bands.OrderBy(x => x.Item2.Item1).ToList();
        }

        /// <summary>
        /// Moves the whole bar by the mouse travel since the last accepted step. A bar at 2..4 with
        /// the mouse going from 10 to 10.5 becomes 2.5..4.5. A step that would reach either axis
        /// end is refused and leaves _mousePositionShift unchanged. The bar is re-added at Y 0, and
        /// both edges of the linked band follow.
        /// </summary>
        private void SetGanttNewValue(int tag, double newValue)
        {
            double previousValue = (Series[tag] as Gantt).StartValues[0];
            double endValue = (Series[tag] as Gantt).EndValues[0];
            var posiblePosition = newValue - _mousePositionShift;
            if ((previousValue + posiblePosition) <= Chart.Axes.Bottom.Minimum)
            {
                return;
            }

            if ((endValue + posiblePosition) >= Chart.Axes.Bottom.Maximum)
            {
                return;
            }

            (Series[tag] as Gantt).Clear();
            (Series[tag] as Gantt).Add(previousValue + posiblePosition, endValue + posiblePosition, 0);

            SetBandValue(new Tuple<int, Tuple<bool, bool>>(tag, new Tuple<bool, bool>(true, false)), previousValue + posiblePosition);
            SetBandValue(new Tuple<int, Tuple<bool, bool>>(tag, new Tuple<bool, bool>(false, true)), endValue + posiblePosition);

            _mousePositionShift = newValue;
        }

        /// <summary>
        /// Rebuilds the bar at Y 0 with one edge moved and moves the same edge of the linked band.
        /// The moved edge is not checked against the other edge.
        /// </summary>
        private void SetGanttValue(Tuple<int, Tuple<bool, bool>> ganttTag, double newValue)
        {
            var gantt = (Series[ganttTag.Item1] as Gantt);
            if (ganttTag.Item2.Item1)
            {
                var endValue = (Series[ganttTag.Item1] as Gantt).EndValues[0];
                gantt.Clear();
                gantt.Add(newValue, endValue, 0);
                SetBandValue(new Tuple<int, Tuple<bool, bool>>(ganttTag.Item1, new Tuple<bool, bool>(true, false)), newValue);
            }
            else if (ganttTag.Item2.Item2)
            {
                double startValue = gantt.StartValues[0];
                gantt.Clear();
                gantt.Add(startValue, newValue, 0);
                SetBandValue(new Tuple<int, Tuple<bool, bool>>(ganttTag.Item1, new Tuple<bool, bool>(false, true)), newValue);
            }
        }

        /// <summary>
        /// Acts as a small state machine. A pending right-click tag blocks movement. An active
        /// shift moves the bar while only the left button is held, and an active resize moves the
        /// hovered edge. Otherwise hovering within ±0.0001 of an edge allows a resize, hovering
        /// inside a bar allows a shift from the current X, and anything else resets the state.
        /// </summary>
        private void ChartGantt_MouseMove(object sender, MouseEventArgs e)
        {
            var position = e.GetPosition(sender as TChart);
            var calculatedMousePosition = CalcXValueFromMouse(position.X);
            if (_tagGanttToBeRemove != -1)
            {
                return;
            }

            if (_beginShiftOxygen)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = Cursors.Hand;
                Cursor.Cursor = Cursors.Hand;
                if (e.RightButton != MouseButtonState.Pressed && e.LeftButton == MouseButtonState.Pressed)
                    if (calculatedMousePosition >= _limitDragMinOxygen && calculatedMousePosition <= _limitDragMaxOxygen)
                    {
                        SetGanttNewValue(_ganttShiftTag, calculatedMousePosition);
                        Chart.AutoRepaint = true;
                    }
            }
            else if (_beginDragOxygen)
            {
                Chart.AutoRepaint = true;
                Chart.Cursor = Cursors.SizeWE;
                Cursor.Cursor = Cursors.SizeWE;
                if (calculatedMousePosition >= _limitDragMinOxygen && calculatedMousePosition <= _limitDragMaxOxygen)
                {
                    SetGanttValue(_ganttDrag, calculatedMousePosition);
                    Chart.AutoRepaint = true;
                }
            }
            else
            {
                var listGantt = GetGanttBands();
                var searchGantt =
                    SearchGanttWithCursor(listGantt, calculatedMousePosition, 0, listGantt.Count - 1);
                if (searchGantt.Item1 != -1)
                {
                    Chart.Cursor = Cursors.SizeWE;
                    Cursor.Cursor = Cursors.SizeWE;
                    _allowDragOxygen = true;
                    Chart.AutoRepaint = false;
                    _ganttDrag = searchGantt;
                    _limitDragMinOxygen = Chart.Axes.Bottom.Minimum;
                    _limitDragMaxOxygen = Chart.Axes.Bottom.Maximum;
                }
                else
                {
                    var tag = GetTagGanttFromValue(calculatedMousePosition);
                    if (tag != -1)
                    {
                        _limitDragMinOxygen = Chart.Axes.Bottom.Minimum;
                        _limitDragMaxOxygen = Chart.Axes.Bottom.Maximum;
                        Chart.Cursor = Cursors.Hand;
                        Cursor.Cursor = Cursors.Hand;
                        _ganttShiftTag = tag;
                        _mousePositionShift = calculatedMousePosition;

                        _allowShiftOxygen = true;
                        _allowDragOxygen = false;
                    }
                    else
                    {
                        _allowShiftOxygen = false;
                        _mousePositionShift = 0;
                        _ganttShiftTag = -1;
                        Chart.Cursor = Cursors.Arrow;
                        Cursor.Cursor = Cursors.Arrow;
                        _allowDragOxygen = false;
                        Chart.AutoRepaint = true;
                        _ganttDrag = new Tuple<int, Tuple<bool, bool>>(-1, new Tuple<bool, bool>(false, false));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the tag of the first tracked gantt whose first bar strictly contains value, or
        /// -1.
        /// </summary>
        private int GetTagGanttFromValue(double value)
        {
            foreach (int tag in _ganttTag)
            {
                var serie = Series[tag] as Gantt;
                if (serie.StartValues[0] < value && serie.EndValues[0] > value)
                {
                    return tag;
                }
            }

            return -1;
        }

        /// <summary>
        /// A left click starts a resize when one is allowed, else a shift. A click that arrives
        /// while either is already running changes nothing.
        /// </summary>
        private void ChartGantt_ClickBackground(object sender, MouseEventArgs e)
        {
            if (e.RightButton == MouseButtonState.Pressed)
            {
                return;
            }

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
        /// Has the signature of the chart's after-draw event and rebuilds the band labels, so they
        /// follow any change of axis scale.
        /// </summary>
        private void AfterDraw(object sender, Steema.TeeChart.WPF.Drawing.Graphics3D g)
        {
            BandText();
        }

        /// <summary>
        /// Returns widened trial lines to the default width and widens the matching trial to 4.5.
        /// Two series with the same trial id make SingleOrDefault throw; the empty catch then
        /// leaves every line at normal width.
        /// </summary>
        private void OnTrialClicked(object sender, int trialId)
        {
            try
            {
                Chart.Series.OfType<ValneviaFastLine>().ForEach(s => { if (s.LinePen.Width > SeriesLineWidth) s.LinePen.Width = SeriesLineWidth; });
                var selectedSerie = Chart.Series.OfType<ValneviaFastLine>().SingleOrDefault(s => s.TrialId == trialId);
                if (selectedSerie != null) selectedSerie.LinePen.Width = SeriesLineWidth * 1.5;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empties the bubble series at position tag and drops the key tag from the dictionary;
        /// Chart.Series keeps the empty series.
        /// </summary>
        public void RemoveBubbleSeries(int tag)
        {
            if (Series.ContainsKey(tag) && Series[tag] is Bubble)
            {
                (Chart.Series[tag] as Bubble).Clear();
                Series.Remove(tag);
            }
        }

        public void RemoveLineSeries(int tag)
        {
            if (Series.ContainsKey(tag) && Series[tag] is Line)
            {
                (Chart.Series[tag] as Line).Clear();
                Series.Remove(tag);
            }
        }

        /// <summary>
        /// Only reports the configuration flag.
        /// </summary>
        public bool AddPredictedArea()
        {
            return _chartConfiguration.ShowPredictedArea;
        }

        /// <summary>
        /// Adds a horizontal axis at the height of value 0, as a percentage of the extremes. (-7,
        /// 7) gives 50, and (-12, 14) gives about 46.2. The styling is applied to Custom[0], which
        /// is the axis just added only when no custom axis existed before.
        /// </summary>
        public void AddCustomHorizontalAxis((double min, double max) extremes)
        {
            Chart.Axes.Custom.Add(new Axis());
            Chart.Axes.Custom[0].AxisPen.Width = 1.5;
            Chart.Axes.Custom[0].AxisPen.Color = Colors.Black;
            Chart.Axes.Custom[0].AxisPen.Visible = true;
            Chart.Axes.Custom[0].Horizontal = true;
            Chart.Axes.Custom[0].RelativePosition =
                ((-extremes.min) / (extremes.max - extremes.min)) * 100;
        }

        /// <summary>
        /// Places the line at yPosition: extremes (0, 10) with yPosition 2.5 give 25 %. It is
        /// styled as a 1-pixel blue line and, like AddCustomHorizontalAxis, configures Custom[0].
        /// </summary>
        public void AddCustomHorizontalAxisAt(Tuple<double, double> extremes, double yPosition)
        {
            Chart.Axes.Custom.Add(new Axis());
            Chart.Axes.Custom[0].AxisPen.Visible = true;
            Chart.Axes.Custom[0].AxisPen.Width = 1;
            Chart.Axes.Custom[0].AxisPen.Color = Color.FromRgb(0,0,255);
            Chart.Axes.Custom[0].Horizontal = true;
            Chart.Axes.Custom[0].RelativePosition =
                ((yPosition - (extremes.Item1)) / (extremes.Item2 - extremes.Item1)) * 100;
        }

        /// <summary>
        /// Recomputes the zero-line height for new extremes, and does nothing when no custom axis
        /// exists.
        /// </summary>
        internal void ModifyCustomHorizontalAxisPosition(Tuple<double, double> extremes)
        {
            if (Chart.Axes.Custom.Count > 0)
            {
                Chart.Axes.Custom[0].RelativePosition =
                    ((-extremes.Item1) / (extremes.Item2 - extremes.Item1)) * 100;
            }
        }
    }
}
