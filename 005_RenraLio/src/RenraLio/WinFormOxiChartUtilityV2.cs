/*
 * Renders oximetry trial data (SpO2, heart rate, phases, oxygen steps, artifacts) into chart
 * images returned as streams. A public call builds a Chart with three stacked chart areas, fills
 * them with series and text annotations, saves the image to a MemoryStream and disposes the chart.
 * GetHolterCharts also renders the whole trial, then cuts it into windows of at most three hours
 * and renders each one. Each window is a new TrialOxi built by CreateSubTrialForRange. The chart
 * areas must exist before any series is added, because the series helpers look up areas by name to
 * read their axes.
 */
using JalbeRo.Enums;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms.DataVisualization.Charting;
using System.Linq;

namespace RenraLio
{
    /// <summary>
    /// WinForms-based chart for oximeter data.
    /// </summary>
    public static class WinFormOxiChartUtilityV2

    {
        // Chart dimensions
        private const int ChartWidth = 1170;
        /// <summary>
        /// Pixel size of every rendered image, whether it shows the full trial or a single window.
        /// </summary>
        private const int ChartHeight = 175;
        /// <summary>
        /// Black is used at alpha 50, both for artifact shading and for the dotted Y grid lines.
        /// </summary>
        private static readonly Color ArtifactColor = Color.FromArgb(0, 0, 0);
        private static readonly Color O2StepColor = Color.FromArgb(135, 206, 235);

        // Area heights and positions (percent of the chart)
        private const float PhasesAreaHeight = 13.5f;
        /// <summary>
        /// Positions and heights are percentages of the chart. The phase band covers 0 to 13.5, the
        /// SpO2 area 10.5 to 75.5 and the O2 band 73.5 to 87, so neighbouring areas overlap by 3
        /// and 2 points.
        /// </summary>
        private const float SpO2AreaHeight = 65f;
        private const float O2AreaHeight = 13.5f;
        private const float PhasesAreaPositionY = 0f;       // Phases area
        private const float SpO2AreaPositionY = 10.5f;      // SpO2 + Heart area
        private const float O2AreaPositionY = 73.5f;        // Oxy steps area

        // Vertical axis ranges
        private const double SpO2Min = 60;
        /// <summary>
        /// The SpO2 range of 60 to 100 is also the vertical span of the artifact shading, so those
        /// rectangles fill the SpO2 plot top to bottom.
        /// </summary>
        private const double SpO2Max = 100;
        private const double HeartRateMin = 40;
        private const double HeartRateMax = 200;
        /// <summary>
        /// Phase and O2 bands use an arbitrary 0 to 10 scale. Their rectangles always span the full
        /// range, and labels sit at its middle, 5.
        /// </summary>
        private const double PhaseYAxisMin = 0;
        private const double PhaseYAxisMax = 10;
        private const double O2YAxisMin = 0;
        private const double O2YAxisMax = 10;
        /// <summary>
        /// Fully transparent, with alpha 0. Gap points are drawn in this colour so the line
        /// segments touching them disappear.
        /// </summary>
        private static readonly Color TransparentColor = Color.FromArgb(0, 0, 0, 0);

        /// <summary>
        /// Generates a combined chart image (SpO2, HeartRate, Phases, O2Steps) for the provided TrialOxi.
        /// </summary>
        public static System.IO.Stream GetCombinedImage(TrialOxi trialOxi)
        {
            // Defaults to PNG.
            return GetCombinedImage(trialOxi, ChartImageFileFormat.PNG);
        }

        public static System.IO.Stream GetCombinedImage(TrialOxi trialOxi, ChartImageFileFormat fileFormat)
        {
            // The chart is disposed once saved. The returned MemoryStream belongs to the caller,
            // who must dispose it.
            using var chart = CreateCombinedChart(trialOxi);
            return SaveChartToStream(chart, fileFormat);
        }

        public static List<System.IO.Stream> GetHolterCharts(TrialOxi trialOxi)
        {
            // Only this entry point validates its input. GetCombinedImage given a null trial or
            // empty CurvePoints fails later, when it indexes CurvePoints[0].
            if (trialOxi == null)
                throw new ArgumentNullException(nameof(trialOxi));
            if (trialOxi.CurvePoints == null || trialOxi.CurvePoints.Count == 0)
                throw new ArgumentException("The TrialOxi should have at least one CurvePoint", nameof(trialOxi));

            // The first stream is always the full trial. It is followed by one stream per
            // non-empty window, in time order.
            var result = new List<Stream>();
            TimeSpan maxDuration = TimeSpan.FromHours(3);

            // Full trial image (keeps existing behavior)
            var fullImg = GetCombinedImage(trialOxi);
            result.Add(fullImg);

            // Split into 3-hour (or remaining) segments based on CurvePoints timestamps
            DateTime trialStart = trialOxi.CurvePoints[0].TimeStamp;
            // Windows are measured from the first to the last curve point, assuming CurvePoints is
            // sorted by time. Phases or steps outside that span are clipped away in every window.
            DateTime trialEnd = trialOxi.CurvePoints[^1].TimeStamp;
            DateTime rangeStart = trialStart;

            // A trial whose first and last timestamps are equal never enters the loop, so it
            // yields only the full image.
            while (rangeStart < trialEnd)
            {
                // For a 7-hour trial the windows are 0–3 h, 3–6 h and 6–7 h, so four streams are
                // returned. The last window is clamped to trialEnd.
                DateTime rangeEnd = rangeStart.Add(maxDuration);
                if (rangeEnd > trialEnd)
                    rangeEnd = trialEnd;

                // Both window bounds are inclusive for curve points, so a point exactly on a
                // boundary appears in two consecutive images.
                var subTrial = CreateSubTrialForRange(trialOxi, rangeStart, rangeEnd);
                // An empty window is skipped rather than rendered, since CreateCombinedChart would
                // throw indexing CurvePoints[0]. This happens when a long recording gap covers a
                // whole window.
                if (subTrial.CurvePoints == null || subTrial.CurvePoints.Count == 0)
                {
                    // Skip empty ranges
                    rangeStart = rangeEnd;
                    continue;
                }

                var img = GetCombinedImage(subTrial);
                result.Add(img);

                // Advancing to rangeEnd guarantees progress. rangeEnd is always later than
                // rangeStart inside the loop.
                rangeStart = rangeEnd;
            }

            return result;
        }

        // Creates the combined chart with all series
        private static Chart CreateCombinedChart(TrialOxi trialOxi)
        {
            var chart = new Chart { Width = ChartWidth, Height = ChartHeight };
            // X values are OLE Automation dates, a double counting days. Every series and
            // annotation must use ToOADate too so they land on this axis.
            double startX = trialOxi.CurvePoints[0].TimeStamp.ToOADate();
            var lastCurvePoint = trialOxi.CurvePoints[^1].TimeStamp;
            double endX = lastCurvePoint.ToOADate();

            // Add 3 chart areas: Phases, SpO2/HeartRate, O2Steps.
            chart.ChartAreas.Add(CreatePhasesChartArea(startX, endX));
            // The SpO2 area goes second but is the alignment target of the other two. Its name
            // must match the AlignWithChartArea strings exactly.
            chart.ChartAreas.Add(CreateSpO2ChartArea(startX, endX));
            chart.ChartAreas.Add(CreateO2StepsChartArea(startX, endX));

            // Add series to their respective chart areas
            AddPhasesSeries(chart, trialOxi, "PhasesArea");
            // The area names passed here must match those given in the Create*ChartArea methods.
            // The helpers resolve areas through chart.ChartAreas[name], which fails on an unknown
            // name.
            AddSpO2Series(chart, trialOxi, "SpO2Area");
            AddO2StepsSeries(chart, trialOxi, "O2Area");

            return chart;
        }

        // Base ChartArea creator
        // hideYAxis = true makes Y axis invisible (used for rectangle areas: Phases, O2Steps)
        private static ChartArea CreateChartArea(
            string name,
            double startX, double endX,
            float positionY, float height,
            double yMin, double yMax,
            bool showXAxisLabels,
            bool hideYAxis = false)
        {
            // The area spans the full chart width. Only the vertical slot differs between areas.
            var area = new ChartArea(name)
            {
                Position = new ElementPosition(0, positionY, 100, height)
            };

            // X Axis
            area.AxisX.Minimum = startX;
            area.AxisX.Maximum = endX;
            area.AxisX.MajorGrid.Enabled = false;
            area.AxisX.LineColor = Color.Gray;
            area.AxisX.MajorTickMark.LineColor = Color.Gray;

            // Only the SpO2 area shows time labels. The bands get no labels, no tick marks and a
            // zero-width X line, so the stack reads as one timeline.
            area.AxisX.LabelStyle.Enabled = showXAxisLabels;
            if (showXAxisLabels)
            {
                area.AxisX.LabelStyle.Format = "HH:mm:ss";
                area.AxisX.LabelStyle.ForeColor = Color.Gray;
                // On a narrow window or long trial, crowded labels shrink their font rather than
                // wrap or stagger.
                area.AxisX.LabelAutoFitStyle = LabelAutoFitStyles.DecreaseFont;
            }
            else
            {
                area.AxisX.MajorTickMark.Enabled = false;
                area.AxisX.LineWidth = 0;
            }

            // Y Axis
            area.AxisY.Minimum = yMin;
            area.AxisY.Maximum = yMax;
            // With hideYAxis the grid, labels and tick marks are off and the Y line turns gray.
            // Otherwise the line is transparent and only dotted grid lines show.
            area.AxisY.MajorGrid.Enabled = !hideYAxis;
            area.AxisY.MajorGrid.LineDashStyle = !hideYAxis ? ChartDashStyle.Dot : ChartDashStyle.Solid;
            area.AxisY.MajorGrid.LineColor = hideYAxis ? Color.Transparent : Color.FromArgb(50, ArtifactColor);
            area.AxisY.LineColor = !hideYAxis ? Color.Transparent : Color.Gray;
            area.AxisY.LabelStyle.Enabled = !hideYAxis;
            area.AxisY.MajorTickMark.Enabled = !hideYAxis;

            // Y2 Axis (right side)
            area.AxisY2.MajorGrid.LineColor = hideYAxis ? Color.Transparent : Color.FromArgb(50, ArtifactColor);
            area.AxisY2.LineColor = !hideYAxis ? Color.Transparent : Color.Gray;

            // Border
            area.BorderColor = Color.LightGray;
            area.BorderWidth = 1;
            area.BorderDashStyle = ChartDashStyle.Solid;

            return area;
        }

        // Creates SpO2 area (main curve area with dual Y axis)
        private static ChartArea CreateSpO2ChartArea(double startX, double endX)
        {
            // The base call gives a transparent Y line. Below, the line is made gray again and the
            // grid is re-applied explicitly.
            var area = CreateChartArea("SpO2Area", startX, endX, SpO2AreaPositionY, SpO2AreaHeight, SpO2Min, SpO2Max, true);
            // SpO2 60–100 at interval 5 and heart rate 40–200 at interval 20 both give eight
            // divisions. The two scales therefore share the same grid lines, e.g. 80% lies on the
            // same line as 120.
            area.AxisY.Interval = 5;
            area.AxisY.LineColor = Color.Gray;
            area.AxisY.Title = "% SpO2";
            area.AxisY.TitleForeColor = Color.Purple;
            area.AxisY.LabelStyle.ForeColor = Color.Purple;
            area.AxisY.MajorGrid.Enabled = true;
            area.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            area.AxisY.MajorGrid.LineColor = Color.FromArgb(50, ArtifactColor);

            area.AxisY2.Minimum = HeartRateMin;
            area.AxisY2.Maximum = HeartRateMax;
            area.AxisY2.Interval = 20;
            area.AxisY2.LineColor = Color.Gray;
            area.AxisY2.Title = JalbeRo.Properties.strings.PulseRate;
            area.AxisY2.TitleForeColor = Color.Blue;
            area.AxisY2.LabelStyle.ForeColor = Color.Blue;
            area.AxisY2.MajorGrid.Enabled = true;
            area.AxisY2.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
            // Margins add padding at both ends of the X range. Phases and O2Step set no margin,
            // and AlignWithChartArea lines their plot up with this area.
            area.AxisX.IsMarginVisible = true;
            area.AxisX.LabelStyle.IsStaggered = false;

            return area;
        }

        // Creates Phases area (rectangle area, no Y axis - positioned at top)
        private static ChartArea CreatePhasesChartArea(double startX, double endX)
        {
            var area = CreateChartArea("PhasesArea", startX, endX, PhasesAreaPositionY, PhasesAreaHeight, PhaseYAxisMin, PhaseYAxisMax, false, hideYAxis: true);
            // Alignment makes the band's inner plot follow the SpO2 area, so its rectangles sit
            // above the matching curve times despite the SpO2 area's axis labels and titles.
            area.AlignWithChartArea = "SpO2Area";
            return area;
        }

        // Creates O2Steps area (rectangle area, no Y axis - positioned at bottom)
        private static ChartArea CreateO2StepsChartArea(double startX, double endX)
        {
            var area = CreateChartArea("O2Area", startX, endX, O2AreaPositionY, O2AreaHeight, O2YAxisMin, O2YAxisMax, false, hideYAxis: true);
            area.AlignWithChartArea = "SpO2Area";
            return area;
        }

        // Series Methods

        // Adds SpO2, HeartRate, and Artifacts series to the chart
        private static void AddSpO2Series(Chart chart, TrialOxi trialOxi, string chartAreaName)
        {
            // Heart rate is bound to the secondary axis, the right-hand 40–200 scale. SpO2 uses
            // the left 60–100 scale.
            var spO2Series = CreateLineSeries("SpO2", Color.Purple, chartAreaName, AxisType.Primary);
            var hrSeries = CreateLineSeries("HeartRate", Color.Blue, chartAreaName, AxisType.Secondary);
            var artifactsSeries = CreateRangeSeries("Artifacts", ArtifactColor, chartAreaName);
            // These two range series are added with no points. Artifact shading is drawn as
            // separate Artefacts_n series by AddArtifacts.
            var spO2CriticalZone = CreateRangeSeries("SpO2 Critical Zone", Color.Red, chartAreaName);

            chart.Series.Add(spO2Series);
            chart.Series.Add(hrSeries);
            chart.Series.Add(artifactsSeries);
            chart.Series.Add(spO2CriticalZone);

            // Both start at 0, so missing values at the very start of a trial are placed at 0.
            // That is below both axis minimums and drawn transparent.
            int lastSpO2Value = 0;
            int lastHeartRateValue = 0;
            foreach (CurvePointOxi point in trialOxi.CurvePoints)
            {
                AddPointOrTransparent(spO2Series, point.TimeStamp, point.SpO2, ref lastSpO2Value);
                AddPointOrTransparent(hrSeries, point.TimeStamp, point.HeartRate, ref lastHeartRateValue);
            }

            AddArtifacts(chart, artifactsSeries, trialOxi, "SpO2Area");
        }

        // Adds Phases series to the chart
        private static void AddPhasesSeries(Chart chart, TrialOxi trialOxi, string chartAreaName)
        {
            // With no phases, a transparent placeholder series still occupies the band across the
            // full time range.
            if (trialOxi.Phases == null || trialOxi.Phases.Count == 0)
            {
                AddDummySeries(chart, "Phases_Dummy", chartAreaName, PhaseYAxisMin, PhaseYAxisMax);
                return;
            }

            int phaseIndex = 0;
            foreach (var phase in trialOxi.Phases)
            {
                // Phases of this type are never drawn. The index only advances for drawn phases,
                // so the names stay contiguous as Phase_0, Phase_1 and so on.
                if (phase.OxiPhase.PhaseType == PhaseType.FakeUsedToUpgradePurpose)
                    continue;

                // Series names must be unique within the chart. The Phase_, O2Step_ and Artefacts_
                // prefixes keep the three groups apart.
                string seriesName = $"Phase_{phaseIndex}";
                // The stored colour is hex text. Only its RGB part is used, and alpha 50 is
                // applied below so the band stays pale.
                Color phaseColor = HexToRgbColor(phase.OxiPhase.Color);

                AddRangeSeriesWithAnnotation(
                    chart, seriesName, chartAreaName,
                    phase.StartTime, phase.EndTime,
                    PhaseYAxisMin, PhaseYAxisMax,
                    phase.OxiPhase.Description,
                    Color.FromArgb(50, phaseColor)
                );

                phaseIndex++;
            }
        }

        // Adds O2Steps series to the chart
        private static void AddO2StepsSeries(Chart chart, TrialOxi trialOxi, string chartAreaName)
        {
            if (trialOxi.O2Steps == null || trialOxi.O2Steps.Count == 0)
            {
                AddDummySeries(chart, "O2Steps_Dummy", chartAreaName, O2YAxisMin, O2YAxisMax);
                return;
            }

            int o2StepIndex = 0;
            foreach (var o2Step in trialOxi.O2Steps)
            {
                string seriesName = $"O2Step_{o2StepIndex}";
                // Each rectangle is labelled with its flow or bolus count, e.g. "2.0 L/min" or "3
                // Bolus".
                string annotationText = GetO2StepDescription(o2Step.OxygenPhaseType, o2Step.Amount);

                AddRangeSeriesWithAnnotation(
                    chart, seriesName, chartAreaName,
                    o2Step.StartTime, o2Step.EndTime,
                    O2YAxisMin, O2YAxisMax,
                    annotationText,
                    Color.FromArgb(50, O2StepColor)
                );

                o2StepIndex++;
            }
        }

        // Base methods for adding series

        // This functions is used for modeling the O2Bolus by a rectangle area. It should actually be only 1 microsecond wide, but WinFormOxiChart is not homogenous (XY axis in DateTime)
        private static void AddRangeSeriesWithAnnotation(
            Chart chart,
            string name,
            string chartAreaName,
            DateTime start,
            DateTime end,
            double yMin,
            double yMax,
            string annotationText,
            Color color)
        {
            double startX = start.ToOADate();
            double endX = end.ToOADate();
            // The label is centred on the rectangle. For a phase from 10:00 to 10:30 on the 0–10
            // band, it anchors at 10:15 and 5.
            double centerX = (startX + endX) / 2;
            double centerY = (yMin + yMax) / 2;

            var series = new Series(name)
            {
                ChartType = SeriesChartType.Range,
                ChartArea = chartAreaName
            };
            // A two-point Range series with the same low and high at both points draws a filled
            // rectangle from start to end. The colour is set on each point, not on the series.
            series.Points.Add(new DataPoint(startX, new[] { yMin, yMax }) { Color = color });
            series.Points.Add(new DataPoint(endX, new[] { yMin, yMax }) { Color = color });

            // Create annotation anchored to the axes of the chart area
            Annotation textAnnotation = new TextAnnotation
            {
                Text = annotationText,
                AnchorX = centerX,
                AnchorY = centerY,
                AnchorAlignment = ContentAlignment.MiddleCenter,
                Font = new Font("Segoe UI", 8, FontStyle.Bold),
                ForeColor = Color.Black,
                AxisX = chart.ChartAreas[chartAreaName].AxisX,
                AxisY = chart.ChartAreas[chartAreaName].AxisY
            };

            chart.Annotations.Add(textAnnotation);
            chart.Series.Add(series);
        }

        private static void AddDummySeries(Chart chart, string name, string chartAreaName, double yMin, double yMax)
        {
            // Spans whatever X range the area already has, so the area must have been created with
            // its axis limits first.
            double rangeStart = chart.ChartAreas[chartAreaName].AxisX.Minimum;
            double rangeEnd = chart.ChartAreas[chartAreaName].AxisX.Maximum;

            var series = new Series(name)
            {
                ChartType = SeriesChartType.Range,
                ChartArea = chartAreaName,
                Color = Color.Transparent,
                IsVisibleInLegend = false
            };
            series.Points.Add(new DataPoint(rangeStart, new[] { yMin, yMax }) { Color = Color.Transparent });
            series.Points.Add(new DataPoint(rangeEnd, new[] { yMin, yMax }) { Color = Color.Transparent });
            chart.Series.Add(series);
        }

        /// <summary>
        /// Lines are 2 px wide. The axis type picks the left (Primary) or right (Secondary) Y
        /// scale.
        /// </summary>
        private static Series CreateLineSeries(string name, Color color, string chartArea, AxisType axisType = AxisType.Primary)
        {
            var series = new Series(name) { ChartType = SeriesChartType.Line };
            series.BorderWidth = 2;
            series.Color = color;
            series.ChartArea = chartArea;
            series.YAxisType = axisType;
            return series;
        }

        private static Series CreateRangeSeries(string name, Color color, string chartArea)
        {
            var series = new Series(name) { ChartType = SeriesChartType.Range };
            // Alpha 50 out of 255 gives roughly 20% opacity.
            series.Color = Color.FromArgb(50, color);
            series.ChartArea = chartArea;
            return series;
        }

        private static void AddPointOrTransparent(Series series, DateTime time, double value, ref int lastValue)
        {
            // Zero or negative readings count as missing. Only positive values become visible
            // points.
            if (value > 0)
            {
                series.Points.AddXY(time, value);
                // The stored value is truncated to an int, so a reading of 97.6 is later repeated
                // as 97 for gap points.
                lastValue = (int)value;
            }
            else
            {
                // Add a preview of the last known point.
                // Allows for a more accurate line drawing when values are missing.
                var point = new DataPoint
                {
                    Color = TransparentColor,
                    MarkerStyle = MarkerStyle.Circle,
                    MarkerSize = 1
                };
                // The gap point repeats the last good value at the current time with a transparent
                // colour. The line stays level through the gap without drawing the segment.
                point.SetValueXY(time, lastValue);
                series.Points.Add(point);
            }
        }

        // Decorates pulsemeter artifacts with range areas.
        private static void AddArtifacts(
        Chart chart,
        Series series,
        TrialOxi trialOxi,
        string chartAreaName) //where to add annotation object
        {
            int artifactRangeSeriesIndex = 0;
            if (trialOxi.Artifacts != null)
            {
                foreach (var artifact in trialOxi.Artifacts)
                {
                    // Each artifact gets its own series covering the full SpO2 height. The
                    // annotation text is empty, so no label shows.
                    string seriesName = $"Artefacts_{artifactRangeSeriesIndex}";

                    AddRangeSeriesWithAnnotation(
                        chart, seriesName, chartAreaName,
                        artifact.StartTime, artifact.EndTime,
                        SpO2Min, SpO2Max,
                        "",
                        Color.FromArgb(50, ArtifactColor)
                    );

                    artifactRangeSeriesIndex++;
                }
            }
        }

        // Saving the chart to a stream as an image of the given format
        private static Stream SaveChartToStream(Chart chart, ChartImageFileFormat fileFormat)
        {
            var stream = new MemoryStream();
            // Writing leaves the MemoryStream positioned at its end, so a reader may need to seek
            // to 0 first.
            chart.SaveImage(stream, fileFormat.ToWinFormFormat());
            return stream;
        }

        // Converts hex color string to System.Drawing.Color
        private static Color HexToRgbColor(string hex)
        {
            // Expects at least six hex digits after any '#'. "#1E90FF" gives r=30, g=144, b=255,
            // and any digits past the sixth are ignored. Shorter text makes Substring throw, and
            // null text throws before that.
            hex = hex.Replace("#", string.Empty);
            int r = Convert.ToInt32(hex.Substring(0, 2), 16);
            int g = Convert.ToInt32(hex.Substring(2, 2), 16);
            int b = Convert.ToInt32(hex.Substring(4, 2), 16);
            return Color.FromArgb(r, g, b);
        }

        private static string GetO2StepDescription(OxygenPhaseType phaseType, double amount)
        {
            // Continuous flow prints one decimal and other types print a rounded whole number. 3.6
            // becomes "4 Bolus". The number format follows the current culture, so the decimal
            // separator can vary.
            return phaseType == OxygenPhaseType.Continuos
                ? amount.ToString("F1") + " L/min"
                : amount.ToString("0") + " Bolus";
        }

        // Unlike the one used by ValneviaOxiChartController, this chart holds all trial info without scaling constraints
        private static TrialOxi CreateSubTrialForRange(TrialOxi original, DateTime rangeStart, DateTime rangeEnd)
        {
            var sub = new TrialOxi();

            // Curve points within range (inclusive)
            sub.CurvePoints = new List<CurvePoint>();
            // OfType keeps only CurvePointOxi entries. Each kept point is copied with only its
            // timestamp, SpO2 and heart rate.
            foreach (CurvePointOxi curvePoint in original.CurvePoints.OfType<CurvePointOxi>())
            {
                if (curvePoint.TimeStamp >= rangeStart && curvePoint.TimeStamp <= rangeEnd)
                {
                    sub.CurvePoints.Add(new CurvePointOxi
                    {
                        TimeStamp = curvePoint.TimeStamp,
                        SpO2 = curvePoint.SpO2,
                        HeartRate = curvePoint.HeartRate
                    });
                }
            }

            // O2 steps clipped to range
            sub.O2Steps = new List<TrialOxiO2Step>();
            if (original.O2Steps != null)
            {
                foreach (var step in original.O2Steps)
                {
                    // Intervals that only touch the window at an edge are treated as outside. A
                    // step ending exactly at rangeStart is dropped.
                    if (step.EndTime <= rangeStart || step.StartTime >= rangeEnd)
                        continue;

                    // Overlapping intervals are clamped to the window. A step from 2:30 to 4:00 in
                    // the 0–3 h window becomes 2:30 to 3:00, and its 3:00 to 4:00 part appears in
                    // the next window.
                    var start = step.StartTime < rangeStart ? rangeStart : step.StartTime;
                    var end = step.EndTime > rangeEnd ? rangeEnd : step.EndTime;

                    // Drops intervals left with no length after clamping, including those whose
                    // start is at or after their end.
                    if (start >= end)
                        continue;

                    sub.O2Steps.Add(new TrialOxiO2Step
                    {
                        Description = step.Description,
                        StartTime = start,
                        EndTime = end,
                        OxygenPhaseType = step.OxygenPhaseType,
                        Amount = step.Amount
                    });
                }
            }

            // Phases clipped to range
            sub.Phases = new List<TrialOxiPhase>();
            if (original.Phases != null)
            {
                foreach (var phase in original.Phases)
                {
                    if (phase.EndTime <= rangeStart || phase.StartTime >= rangeEnd)
                        continue;

                    var start = phase.StartTime < rangeStart ? rangeStart : phase.StartTime;
                    var end = phase.EndTime > rangeEnd ? rangeEnd : phase.EndTime;

                    if (start >= end)
                        continue;

                    // The OxiPhase reference is shared with the original, not copied, so colour,
                    // description and phase type carry over unchanged.
                    sub.Phases.Add(new TrialOxiPhase
                    {
                        StartTime = start,
                        EndTime = end,
                        OxiPhase = phase.OxiPhase
                    });
                }
            }

            // Artifacts clipped to range
            sub.Artifacts = new List<TrialOxiArtifact>();
            if (original.Artifacts != null)
            {
                foreach (var artifact in original.Artifacts)
                {
                    if (artifact.EndTime <= rangeStart || artifact.StartTime >= rangeEnd)
                        continue;

                    var start = artifact.StartTime < rangeStart ? rangeStart : artifact.StartTime;
                    var end = artifact.EndTime > rangeEnd ? rangeEnd : artifact.EndTime;

                    if (start >= end)
                        continue;

                    sub.Artifacts.Add(new TrialOxiArtifact
                    {
                        Description = artifact.Description,
                        StartTime = start,
                        EndTime = end,
                    });
                }
            }

            return sub;
        }
    }
}
