// Compile-only stand-in for Steema TeeChart for WPF (not served here): the members RenraLio and DrataRa call.
// It keeps what it is given (series values, axis ranges, tools) and draws nothing.
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Steema.TeeChart.WPF.Drawing;
using Steema.TeeChart.WPF.Styles;
using Steema.TeeChart.WPF.Tools;

namespace Steema.TeeChart.WPF
{
    public delegate void PaintChartEventHandler(object sender, Graphics3D g);
    public delegate void SeriesEventHandler(object sender, Series s, int valueIndex, MouseEventArgs e);
    public delegate void GetAxisDrawLabelEventHandler(object sender, GetAxisDrawLabelEventArgs e);

    public enum ScrollModes { None, Horizontal, Vertical, Both }
    public enum ZoomDirections { None, Horizontal, Vertical, Both }
    public enum DateTimeSteps
    {
        OneMillisecond, OneSecond, FiveSeconds, TenSeconds, FifteenSeconds, ThirtySeconds, OneMinute, TwoMinutes,
        FiveMinutes, TenMinutes, FifteenMinutes, TwentyMinutes, ThirtyMinutes, OneHour, TwoHours, SixHours, TwelveHours,
        OneDay, TwoDays, ThreeDays, OneWeek, HalfMonth, OneMonth, TwoMonths, ThreeMonths, FourMonths, SixMonths, OneYear, None
    }

    public class GetAxisDrawLabelEventArgs : EventArgs
    {
        public string Text { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double LabelValue { get; set; }
    }

    public class TChart : Control
    {
        /// <summary>
        /// No event of the chart, its axes, series or tools is ever raised in this stub, since
        /// nothing is drawn or clicked; TeeChart raises them while painting and on mouse input.
        /// </summary>
        public event PaintChartEventHandler AfterDraw;
        public event SeriesEventHandler ClickSeries;
        public event MouseEventHandler ClickBackground;
        public Chart Chart { get; } = new();
        public SeriesCollection Series => Chart.Series;
        public Axes Axes => Chart.Axes;
        public ToolsCollection Tools => Chart.Tools;
        public Walls Walls => Chart.Walls;
        public Zoom Zoom => Chart.Zoom;
        public Scroll Panning => Chart.Panning;
        public Export.Exports Export { get; } = new();
        public Import.Imports Import { get; } = new();
        public bool AutoRepaint { get; set; } = true;
        public Header Header => Chart.Header;
        public Legend Legend => Chart.Legend;
    }

    public class Chart
    {
        public SeriesCollection Series { get; } = new();
        public Axes Axes { get; } = new();
        public ToolsCollection Tools { get; } = new();
        public Walls Walls { get; } = new();
        public Zoom Zoom { get; } = new();
        public Scroll Panning { get; } = new();
        public Header Header { get; } = new();
        public Legend Legend { get; } = new();
        public bool AutoRepaint { get; set; } = true;
    }

    public class TeeBase { public bool Visible { get; set; } = true; }
    public class Header : TeeBase { public string Text { get; set; } }
    public class Legend : TeeBase { }
    public class Zoom { public ZoomDirections Direction { get; set; } public bool Allow { get; set; } = true; }
    public class Scroll { public ScrollModes Allow { get; set; } }

    public class Walls
    {
        public Wall Back { get; } = new();
        public Wall Left { get; } = new();
        public Wall Bottom { get; } = new();
    }

    public class Wall : TeeBase
    {
        public ChartPen Pen { get; } = new();
        public Gradient Gradient { get; } = new();
        public Color Color { get; set; }
    }

    public class Gradient { public Color StartColor { get; set; } public Color EndColor { get; set; } public bool Visible { get; set; } }

    public class ChartPen
    {
        public Color Color { get; set; }
        public double Width { get; set; } = 1;
        public bool Visible { get; set; } = true;
        public DashStyle Style { get; set; } = DashStyles.Solid;
    }

    public class ChartFont
    {
        public Color Color { get; set; }
        public double Size { get; set; } = 8;
        public bool Bold { get; set; }
        public string Name { get; set; }
    }

    public class Axes : IEnumerable<Axis>
    {
        public Axis this[int index] => this.ElementAt(index);
        public Axis Left { get; } = new();
        public Axis Right { get; } = new();
        public Axis Top { get; } = new();
        public Axis Bottom { get; } = new() { Horizontal = true };
        public CustomAxes Custom { get; } = new();
        public bool Visible { get; set; } = true;
        public IEnumerator<Axis> GetEnumerator() => new[] { Left, Right, Top, Bottom }.Concat(Custom).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CustomAxes : List<Axis> { }

    public class AxisCollection : List<Axis>
    {
        public Axis Add() { var axis = new Axis(); Add(axis); return axis; }
    }

    public class Axis : TeeBase
    {
        public event GetAxisDrawLabelEventHandler GetAxisDrawLabel;
        public bool Horizontal { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Increment { get; set; }
        public bool Automatic { get; set; } = true;
        public double StartPosition { get; set; }
        public double RelativePosition { get; set; }
        public ChartPen AxisPen { get; } = new();
        public Grid Grid { get; } = new();
        public Ticks Ticks { get; } = new();
        public AxisLabels Labels { get; } = new();
        public AxisTitle Title { get; } = new();
        public AxisCollection SubAxes { get; } = new();
        public bool IsMarginVisible { get; set; }
        public void SetMinMax(double min, double max) { Minimum = min; Maximum = max; Automatic = false; }
        public void SetMinMax(DateTime min, DateTime max) => SetMinMax(min.ToOADate(), max.ToOADate());
        /// <summary>
        /// These position conversions return their argument unchanged, so a value of 12.5 gives
        /// 12.5 pixels and back; TeeChart maps between axis values and screen pixels from the axis
        /// range and the chart's size.
        /// </summary>
        public double CalcXPosValue(double value) => value;
        public double CalcYPosValue(double value) => value;
        public double CalcPosPoint(double position) => position;
        public double CalcPosPoint(int position) => position;
    }

    public class Grid : ChartPen { public int DrawEvery { get; set; } = 1; }
    public class Ticks : ChartPen { public int Length { get; set; } = 4; }
    public class AxisTitle : TeeBase { public string Text { get; set; } public ChartFont Font { get; } = new(); public double Angle { get; set; } }

    public class AxisLabels : TeeBase
    {
        public ChartFont Font { get; } = new();
        public string DateTimeFormat { get; set; }
        public string ValueFormat { get; set; }
        public string Text { get; set; }
        public double Angle { get; set; }
    }


    public class SeriesCollection : List<Series>
    {
        public new Series Add(Series s) { base.Add(s); return s; }
        public List<T> OfType<T>() => Enumerable.OfType<T>(this).ToList();
    }

    public class ToolsCollection : List<Tool>
    {
        public new Tool Add(Tool t) { base.Add(t); return t; }
    }
}

namespace Steema.TeeChart.WPF.Drawing
{
    public class Graphics3D
    {
        public ChartPen Pen { get; } = new();
        public ChartFont Font { get; } = new();
        /// <summary>
        /// Draws nothing here, unlike TeeChart's canvas, which draws the line.
        /// </summary>
        public void Line(double x0, double y0, double x1, double y1) { }
    }
}

namespace Steema.TeeChart.WPF.Styles
{
    public enum MarksStyles { Value, Percent, Label, LabelPercent, LabelValue, Legend, PercentTotal, LabelPercentTotal, XValue, XY }
    public enum PointerStyles { Rectangle, Circle, Triangle, DownTriangle, Cross, DiagCross, Star, Diamond, SmallDot, Nothing }

    public class StringList : List<string>
    {
        public StringList() { }
        public StringList(int capacity) : base(capacity) { }
    }

    public enum MultiAreas { None, Stacked, Stacked100 }

    public class ValueList
    {
        private readonly List<double> _values = new();
        public string Name { get; set; }
        public double[] Value => _values.ToArray();
        public int Count => _values.Count;
        public double this[int index] { get => _values[index]; set => _values[index] = value; }
        public ValueListOrder Order { get; set; }
        public bool DateTime { get; set; }
        public double Maximum => _values.Count == 0 ? 0 : _values.Max();
        public double Minimum => _values.Count == 0 ? 0 : _values.Min();
        public double Range => Maximum - Minimum;
        public double Total => _values.Sum();
        internal void Add(double v) => _values.Add(v);
        internal void Clear() => _values.Clear();
        internal void RemoveAt(int i) => _values.RemoveAt(i);
    }

    public enum ValueListOrder { None, Ascending, Descending }

    public class SeriesMarks : TeeBase
    {
        public MarksStyles Style { get; set; }
        public double Width { get; set; }
        public MarksItems Items { get; } = new();
    }

    /// <summary>
    /// Each read gives a fresh TeeBase that belongs to no point, so setting Visible on a mark item
    /// changes nothing; TeeChart gives the mark of that point.
    /// </summary>
    public class MarksItems { public TeeBase this[int index] => new(); }
    public class SeriesLegend : TeeBase { }
    public class SeriesPointer : TeeBase { public PointerStyles Style { get; set; } public double VertSize { get; set; } public double SizeDouble { get; set; } public bool InflateMargins { get; set; } public ChartPen Pen { get; } = new(); public Color Color { get; set; } }

    public class Series
    {
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public string Title { get; set; }
        public Color Color { get; set; }
        public double Transparency { get; set; }
        public bool Active { get; set; } = true;
        public bool ShowInLegend { get; set; } = true;
        public object Tag { get; set; }
        public Cursor Cursor { get; set; }
        public string ValueFormat { get; set; }
        public Axis CustomVertAxis { get; set; }
        public ValueList XValues { get; } = new();
        public ValueList YValues { get; } = new();
        public StringList Labels { get; set; } = new();
        public SeriesMarks Marks { get; } = new();
        public SeriesLegend Legend { get; } = new();
        public ChartPen LinePen { get; } = new();
        public Chart Chart { get; set; }
        public int Count => XValues.Count;

        public virtual int Add(double x, double y)
        {
            XValues.Add(x);
            YValues.Add(y);
            Labels.Add(null);
            return Count - 1;
        }

        public int Add(DateTime x, double y) => Add(x.ToOADate(), y);
        public int Add(double x, double y, string text) { var i = Add(x, y); Labels[i] = text; return i; }
        /// <summary>
        /// The colour is dropped here and in the other colour overloads: the point is stored like
        /// any other, whereas TeeChart keeps a colour per point.
        /// </summary>
        public int Add(double x, double y, Color color) => Add(x, y);
        public int Add(Array xValues, Array yValues) { for (int i = 0; i < xValues.Length; i++) Add(Convert.ToDouble(xValues.GetValue(i)), Convert.ToDouble(yValues.GetValue(i))); return Count - 1; }
        public int Add(Array xValues, Array yValues, bool append) => Add(xValues, yValues);
        public int Add(DateTime x, double? y, string text) => Add(x.ToOADate(), y ?? 0, text);
        public int Add(double y) => Add(Count, y);
        public int Add(double x, double? y) => Add(x, y ?? 0);
        public int Add(DateTime x, double? y) => Add(x.ToOADate(), y ?? 0);
        public int Add(DateTime x, double? y, Color color) => Add(x.ToOADate(), y ?? 0);
        public int Add(double x, double y, string text, Color color) => Add(x, y, text);
        /// <summary>
        /// Does nothing here; TeeChart recolours the points whose values fall in the range.
        /// </summary>
        public void ColorRange(ValueList values, double fromValue, double toValue, Color color) { }
        public double MinXValue() => XValues.Minimum;
        public double MaxXValue() => XValues.Maximum;

        public virtual void Clear()
        {
            XValues.Clear();
            YValues.Clear();
            Labels.Clear();
        }

        public virtual void Delete(int index)
        {
            XValues.RemoveAt(index);
            YValues.RemoveAt(index);
            Labels.RemoveAt(index);
        }

        public void Repaint() { }
    }

    public class CustomPoint : Series { public SeriesPointer Pointer { get; } = new(); }
    public class FastLine : Series { }
    public class Line : CustomPoint { }
    public class Area : Series { public ChartPen AreaLines { get; } = new(); public bool UseOrigin { get; set; } public ChartBrush AreaBrush { get; } = new(); public MultiAreas MultiArea { get; set; } }
    public class ChartBrush { public bool Visible { get; set; } = true; public Color Color { get; set; } }
    public class Bar : Series { }
    public class Bubble : CustomPoint { public ValueList RadiusValues { get; } = new(); public int Add(double x, double y, double radius, string text, Color color) { RadiusValues.Add(radius); return Add(x, y, text); } }

    public class Gantt : CustomPoint
    {
        public ValueList StartValues => XValues;
        public ValueList EndValues { get; } = new();
        public bool ColorEach { get; set; }
        public int Add(double start, double end, double y) => Add(start, end, y, null);

        public int Add(double start, double end, double y, string text)
        {
            var i = Add(start, y, text);
            EndValues.Add(end);
            return i;
        }

        public int Add(DateTime start, DateTime end, double y, string text) => Add(start.ToOADate(), end.ToOADate(), y, text);

        public override void Clear() { base.Clear(); EndValues.Clear(); }
        public override void Delete(int index) { base.Delete(index); EndValues.RemoveAt(index); }
    }
}

namespace Steema.TeeChart.WPF.Tools
{
    public enum CursorToolStyles { Horizontal, Vertical, Both }

    public class Tool { public bool Active { get; set; } = true; public Chart Chart { get; set; } }

    public class CursorChangeEventArgs : EventArgs
    {
        public double XValue { get; set; }
        public double YValue { get; set; }
        public int x { get; set; }
        public int y { get; set; }
        public Series Series { get; set; }
        public int SnapPoint { get; set; }
    }

    public delegate void CursorChangeEventHandler(object sender, CursorChangeEventArgs e);

    public class CursorTool : Tool
    {
        public CursorTool() { }
        public CursorTool(Chart c) { Chart = c; c?.Tools.Add(this); }
        public event CursorChangeEventHandler Change;
        public CursorToolStyles Style { get; set; }
        public bool FollowMouse { get; set; }
        public bool Snap { get; set; }
        /// <summary>
        /// Always -1 here, as no point is ever snapped; TeeChart gives the index of the point the
        /// cursor snaps to.
        /// </summary>
        public int SnapToPoint() => -1;
        public int CursorClickTolerance { get; set; }
        public Series Series { get; set; }
        public ChartPen Pen { get; } = new();
        public double XValue { get; set; }
        public double YValue { get; set; }
    }

    public delegate void DragLineEventHandler(object sender);

    public class ColorLine : Tool
    {
        public event EventHandler DragLine;
        public event DragLineEventHandler EndDragLine;
        public double Value { get; set; }
        public ChartPen Pen { get; } = new();
        public Axis Axis { get; set; }
    }

    public class ColorBand : Tool
    {
        public ColorBand() { }
        public ColorBand(Chart c) { Chart = c; c?.Tools.Add(this); }
        public Axis Axis { get; set; }
        public double Start { get; set; }
        public double End { get; set; }
        public Color Color { get; set; }
        public double Transparency { get; set; }
        public ColorLine StartLine { get; } = new();
        public ColorLine EndLine { get; } = new();
        public object Tag { get; set; }
        public bool ResizeStart { get; set; }
        public bool ResizeEnd { get; set; }
        public ChartPen Pen { get; } = new();
        public ChartPen StartLinePen { get; } = new();
        public ChartPen EndLinePen { get; } = new();
        public event MouseEventHandler Click;
    }
}

namespace Steema.TeeChart.WPF.Export
{
    public class Exports
    {
        public ImageExports Image { get; } = new();
        public TemplateExport Template { get; } = new();
    }

    public class ImageExports
    {
        public ImageExportFormat TIFF { get; } = new();
        public ImageExportFormat PNG { get; } = new();
        public ImageExportFormat JPEG { get; } = new();
    }

    public class ImageExportFormat
    {
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Both image saves throw NotSupportedException, so any export to PNG, JPEG or TIFF fails
        /// at run time, where TeeChart writes the picture.
        /// </summary>
        public void Save(Stream stream) => throw new NotSupportedException("TeeChart is not available in this build.");
        public void Save(string fileName) => throw new NotSupportedException("TeeChart is not available in this build.");
    }

    public class TemplateExport
    {
        public bool IncludeData { get; set; }
        /// <summary>
        /// Throws as well, where TeeChart writes the chart as a template.
        /// </summary>
        public void Save(Stream stream) => throw new NotSupportedException("TeeChart is not available in this build.");
    }
}

namespace Steema.TeeChart.WPF.Import
{
    public class Imports { public TemplateImport Template { get; } = new(); }

    public class TemplateImport
    {
        /// <summary>
        /// Throws, where TeeChart loads a saved template into the chart.
        /// </summary>
        public void Load(Stream stream) => throw new NotSupportedException("TeeChart is not available in this build.");
    }
}

namespace Steema.TeeChart.WPF
{
    public static class Utils
    {
        /// <summary>
        /// Only the steps listed give a length in days (FiveMinutes gives 5/1440, about 0.00347);
        /// other steps such as FiveSeconds, OneDay or OneMonth give 0 here, where TeeChart returns
        /// their length.
        /// </summary>
        public static double GetDateTimeStep(DateTimeSteps step) => step switch
        {
            DateTimeSteps.OneSecond => 1.0 / 86400, DateTimeSteps.TenSeconds => 10.0 / 86400, DateTimeSteps.FifteenSeconds => 15.0 / 86400,
            DateTimeSteps.OneMinute => 1.0 / 1440, DateTimeSteps.FiveMinutes => 5.0 / 1440, DateTimeSteps.FifteenMinutes => 15.0 / 1440,
            DateTimeSteps.ThirtyMinutes => 30.0 / 1440, DateTimeSteps.OneHour => 1.0 / 24, DateTimeSteps.TwoHours => 2.0 / 24,
            DateTimeSteps.OneYear => 365, _ => 0
        };
    }
}
