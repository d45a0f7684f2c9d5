// Stand-in for System.Windows.Forms.DataVisualization.Charting (not in .NET 10, no served package): the chart model
// RenraLio fills (areas, series, points, axes, annotations). It draws nothing: SaveImage writes a blank PNG of the
// chart's size, so that callers that embed the image get a valid one.
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO.Compression;

namespace System.Windows.Forms.DataVisualization.Charting
{
    /// <summary>
    /// Keeps chart settings as plain properties with no validation, layout or rendering. Named
    /// lookups scan their collection, and data points turn DateTime values into OLE automation
    /// dates. BlankPng builds a white 8-bit RGB PNG from an IHDR chunk, one zlib stream of rows
    /// that each start with filter byte 0, and an IEND chunk, each chunk ending in its CRC-32.
    /// </summary>
    public enum SeriesChartType { Point, Line, Spline, Area, Range, Column, Bar }
    public enum MarkerStyle { None, Square, Circle, Diamond, Triangle, Cross, Star4, Star5, Star6, Star10 }
    public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Dot, Solid }
    public enum AxisType { Primary, Secondary }
    public enum ChartImageFormat { Jpeg, Png, Bmp, Tiff, Gif, Emf, EmfDual, EmfPlus }
    public enum LegendStyle { Column, Row, Table }
    public enum Docking { Top, Right, Bottom, Left }
    [Flags] public enum LabelAutoFitStyles { None = 0, IncreaseFont = 1, DecreaseFont = 2, StaggeredLabels = 4, LabelsAngleStep30 = 8, LabelsAngleStep45 = 16, LabelsAngleStep90 = 32, WordWrap = 64 }

    public class NamedCollection<T> : Collection<T>
    {
        /// <summary>
        /// A name that matches no element gives null here, whereas the library's named collections
        /// throw ArgumentException.
        /// </summary>
        public T this[string name] => this.FirstOrDefault(i => (i as ChartNamedElement)?.Name == name);
    }

    public abstract class ChartNamedElement { public string Name { get; set; } }

    public class Chart : IDisposable
    {
        public NamedCollection<Series> Series { get; } = new();
        public NamedCollection<ChartArea> ChartAreas { get; } = new();
        public NamedCollection<Legend> Legends { get; } = new();
        public Collection<Annotation> Annotations { get; } = new();
        public int Width { get; set; } = 300;
        public int Height { get; set; } = 300;
        public bool Visible { get; set; } = true;
        public Color BackColor { get; set; } = Color.White;
        public string Name { get; set; }

        /// <summary>
        /// The format argument is ignored, so a Jpeg or Emf request still gets PNG bytes, whereas
        /// the library encodes the image in the format asked for.
        /// </summary>
        public void SaveImage(Stream stream, ChartImageFormat format) => BlankPng.Write(stream, Math.Max(1, Width), Math.Max(1, Height));
        /// <summary>
        /// Dispose does nothing here, whereas the library's Chart is a Windows Forms control whose
        /// Dispose releases its handle and resources.
        /// </summary>
        public void Dispose() { }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea() { }
        public ChartArea(string name) { Name = name; }
        public Axis AxisX { get; } = new();
        public Axis AxisY { get; } = new();
        public Axis AxisY2 { get; } = new();
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
        public ChartDashStyle BorderDashStyle { get; set; }
        public string AlignWithChartArea { get; set; }
        public ElementPosition Position { get; set; } = new();
    }

    public class ElementPosition
    {
        public ElementPosition() { }
        public ElementPosition(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    public class Axis
    {
        public string Title { get; set; }
        public Font TitleFont { get; set; }
        public Color TitleForeColor { get; set; }
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;
        public double Interval { get; set; }
        public Color LineColor { get; set; }
        public int LineWidth { get; set; } = 1;
        public bool IsMarginVisible { get; set; } = true;
        public LabelAutoFitStyles LabelAutoFitStyle { get; set; }
        public LabelStyle LabelStyle { get; set; } = new();
        public Grid MajorGrid { get; set; } = new();
        public TickMark MajorTickMark { get; set; } = new();
        public Collection<StripLine> StripLines { get; } = new();
        public CustomLabelsCollection CustomLabels { get; } = new();
    }

    public class LabelStyle
    {
        public bool Enabled { get; set; } = true;
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public string Format { get; set; }
        public double Interval { get; set; }
        public double IntervalOffset { get; set; }
        public bool IsStaggered { get; set; }
    }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
        public Color LineColor { get; set; }
        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;
        public int LineWidth { get; set; } = 1;
        public double Interval { get; set; }
        public double IntervalOffset { get; set; }
    }

    public class TickMark : Grid { }

    public class StripLine
    {
        public double IntervalOffset { get; set; }
        public double Interval { get; set; }
        public double StripWidth { get; set; }
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public int BorderWidth { get; set; }
        public ChartDashStyle BorderDashStyle { get; set; }
        public string Text { get; set; }
    }

    public class CustomLabel
    {
        public string Text { get; set; }
        public Color ForeColor { get; set; }
    }

    public class CustomLabelsCollection : Collection<CustomLabel>
    {
        /// <summary>
        /// fromPosition and toPosition are dropped, so the label keeps only its text, whereas the
        /// library's CustomLabel stores them as FromPosition and ToPosition and places the label
        /// between them.
        /// </summary>
        public CustomLabel Add(double fromPosition, double toPosition, string text)
        {
            var label = new CustomLabel { Text = text };
            Add(label);
            return label;
        }
    }

    public class Series : ChartNamedElement
    {
        public Series() { }
        public Series(string name) { Name = name; }
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
        public string ChartArea { get; set; }
        public string Legend { get; set; }
        public Color Color { get; set; }
        public int BorderWidth { get; set; } = 1;
        public ChartDashStyle BorderDashStyle { get; set; } = ChartDashStyle.Solid;
        public Color BorderColor { get; set; }
        public MarkerStyle MarkerStyle { get; set; }
        public Color MarkerColor { get; set; }
        public Color MarkerBorderColor { get; set; }
        public int MarkerSize { get; set; } = 5;
        public AxisType YAxisType { get; set; }
        public int YValuesPerPoint { get; set; } = 1;
        public bool IsVisibleInLegend { get; set; } = true;
        public string LegendText { get; set; }
        public DataPointCollection Points { get; } = new();
    }

    public class DataPoint
    {
        public DataPoint() { }
        public DataPoint(double xValue, double yValue) { XValue = xValue; YValues = new[] { yValue }; }
        public DataPoint(double xValue, double[] yValues) { XValue = xValue; YValues = yValues; }
        public double XValue { get; set; }
        public double[] YValues { get; set; } = new double[1];
        public Color Color { get; set; }
        public bool IsEmpty { get; set; }
        public MarkerStyle MarkerStyle { get; set; }
        public int MarkerSize { get; set; }
        public Color MarkerColor { get; set; }

        public void SetValueXY(object xValue, params object[] yValue)
        {
            XValue = ToDouble(xValue);
            YValues = yValue.Select(ToDouble).ToArray();
        }

        internal static double ToDouble(object value) => value is DateTime d ? d.ToOADate() : Convert.ToDouble(value);
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        public int AddXY(object xValue, params object[] yValue)
        {
            var point = new DataPoint();
            point.SetValueXY(xValue, yValue);
            Add(point);
            return Count - 1;
        }
    }

    public class Legend : ChartNamedElement
    {
        public Legend() { }
        public Legend(string name) { Name = name; }
        public Docking Docking { get; set; } = Docking.Right;
        public LegendStyle LegendStyle { get; set; }
        public StringAlignment Alignment { get; set; }
        public Font Font { get; set; }
        public bool Enabled { get; set; } = true;
        public ElementPosition Position { get; set; } = new();
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public Color BorderColor { get; set; }
    }

    public abstract class Annotation : ChartNamedElement
    {
        public double X { get; set; } = double.NaN;
        public double Y { get; set; } = double.NaN;
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public string ClipToChartArea { get; set; }
        public ContentAlignment Alignment { get; set; }
        public ContentAlignment AnchorAlignment { get; set; }
        public double AnchorX { get; set; } = double.NaN;
        public double AnchorY { get; set; } = double.NaN;
        public Axis AxisX { get; set; }
        public Axis AxisY { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Color LineColor { get; set; }
        public int LineWidth { get; set; } = 1;
        public Font Font { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class TextAnnotation : Annotation
    {
        public DataPoint AnchorDataPoint { get; set; }
        public string Text { get; set; }
    }

    /// <summary>Writes an opaque white PNG of the given size.</summary>
    internal static class BlankPng
    {
        public static void Write(Stream stream, int width, int height)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];
                Array.Fill(row, (byte)255);
                row[0] = 0;
                for (int y = 0; y < height; y++) z.Write(row);
            }
            stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            WriteInt(ihdr, 0, width);
            WriteInt(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 2;
            Chunk(stream, "IHDR", ihdr);
            Chunk(stream, "IDAT", raw.ToArray());
            Chunk(stream, "IEND", Array.Empty<byte>());
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            WriteInt(tail, 0, (int)~crc);
            s.Write(tail);
        }

        private static void WriteInt(byte[] b, int o, int v)
        {
            b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
        }
    }
}
