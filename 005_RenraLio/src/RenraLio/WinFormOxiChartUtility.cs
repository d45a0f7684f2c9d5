/*
 * Builds Windows Forms chart views of oximetry recordings by restyling a template chart supplied
 * by the caller, which is expected to hold one chart area and series named Series1, Series2 and
 * Series3. GetChart takes its points either from the session or from a given section. For each
 * chart type it sets the axes, fills the template series and adds extra Range series for shaded
 * bands. Bands are drawn as runs: a start point when a flagged run begins, then a closing pair
 * when it ends, with the pair's last point marked empty so that separate runs are not joined. The
 * SpO2 views finish by calling CheckOxygenPhases, which turns runs of equal oxygen settings into
 * labelled grey bars through AddOxiEndPoint and AddGantt. GetHolterCharts repeats GetChart over a
 * list of sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;

using BradeRio;
using JalbeRo.Properties;


namespace RenraLio
{
    /// <summary>
    /// Holds no state: every method works only on the chart and points passed in, and writes all of
    /// its results into that chart.
    /// </summary>
    internal static class WinFormOxiChartUtility
    {
        /// <summary>
        /// Configures chart1 in place for chartType and returns the same instance, or returns null
        /// when the chosen point list is empty. Every point is cast to CurvePointOxi in the loops,
        /// so the list must hold only that type. Each call adds new named series such as Artefacts
        /// and Series4, so it needs a fresh template rather than a chart that was filled by an
        /// earlier call. Any unknown chart type throws ArgumentException.
        /// </summary>
        internal static Chart GetChart(Chart chart1, ChartType chartType, 
            SessionOxi sessionOxi, List<CurvePoint> oxiSection = null)
        {
            ChartArea chartArea0 = chart1.ChartAreas[0];
            // Series1 and Series2 carry the two main curves, and Series3 carries the desaturation
            // bands or one position row. The prediction series are only touched in the position
            // view, where they are removed.
            var series1 = chart1.Series["Series1"];
            var series2 = chart1.Series["Series2"];
            var series3 = chart1.Series["Series3"];
            var seriesPredLln = chart1.Series["seriesPredLln"];
            var seriesPredUln = chart1.Series["seriesPredUln"];

            List<CurvePoint> curvePoints;
            // A session takes precedence: oxiSection is ignored for the points whenever sessionOxi
            // is given. The phase view checks oxiSection, not sessionOxi, to decide on
            // desaturation bands.
            if (sessionOxi != null)
            {
                curvePoints = sessionOxi.TrialOxi.CurvePoints;
            }
            else
            {
                curvePoints = oxiSection;
            }

            // An empty list returns null before any styling is done, so callers such as
            // GetHolterCharts can receive null entries.
            if (curvePoints.Count == 0) return null;

            // Open-run flags for the desaturation, phase and artefact bands in the SpO2 views.
            // Each flag is true from a run's start point until its closing pair is written.
            bool startMin = false;
            bool startMin1 = false;
            bool startMinArt = false;

            // These hold the time of the latest flagged point in the current run, so a closing
            // pair ends at the last flagged point and not at the first unflagged one.
            DateTime desatStrtTime = curvePoints[0].TimeStamp;
            DateTime artStrtTime = curvePoints[0].TimeStamp;

            switch (chartType)
            {
                // These three types share one layout: SpO2 on the primary axis, fixed at 60 to
                // 100, and pulse rate on the secondary axis, fixed at 40 to 200. Only the Holter
                // type skips the desaturation bands.
                case ChartType.OXY_SpO2Bpm:
                case ChartType.OXY_SpO2BpmWithDesat:
                case ChartType.OXY_SpO2BpmHolter:

                    series1.BorderWidth = 2;
                    series1.Color = System.Drawing.Color.Purple;
                    series2.BorderWidth = 2;
                    series2.Color = System.Drawing.Color.Blue;

                    // Putting pulse on the secondary axis gives its 40 to 200 scale its own range,
                    // separate from SpO2.
                    series2.YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
                    series1.ChartType = SeriesChartType.Line;
                    series2.ChartType = SeriesChartType.Line;

                    series3.ChartType = SeriesChartType.Range;
                    series3.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Red);

                    // Chart size is fixed per view: 955 wide for the SpO2 views and 1170 wide for
                    // the position and movement views.
                    chart1.Height = 175;
                    chart1.Width = 955;

                    chartArea0.AxisX.MajorGrid.Enabled = false;
                    chartArea0.AxisX.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.LabelStyle.ForeColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.LabelStyle.Format = "HH:mm:ss";

                    chartArea0.AxisY.Maximum = 100;
                    chartArea0.AxisY.Minimum = 60;
                    chartArea0.AxisY.Interval = 5;
                    chartArea0.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
                    chartArea0.AxisY.Title = "% SpO2";
                    chartArea0.AxisY.LabelStyle.ForeColor = System.Drawing.Color.Purple;
                    chartArea0.AxisY.TitleForeColor = System.Drawing.Color.Purple;

                    chartArea0.AxisY2.Maximum = 200;
                    chartArea0.AxisY2.Minimum = 40;
                    chartArea0.AxisY2.Interval = 20;
                    chartArea0.AxisY2.MajorGrid.Enabled = false;
                    chartArea0.AxisY2.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY2.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY2.Title = strings.PulseRate;
                    chartArea0.AxisY2.LabelStyle.ForeColor = System.Drawing.Color.Blue;
                    chartArea0.AxisY2.TitleForeColor = System.Drawing.Color.Blue;


                    // Time of the most recent Awake, Sleep, Exercise or Baseline point.
                    // addPhaseEndPoint uses it as the closing time of the open phase band.
                    DateTime timeLastPhasePlotted = curvePoints[0].TimeStamp;


                    // The band series are created on each call with an alpha of 50, so the SpO2
                    // and pulse lines stay visible beneath them. Baseline points go to the series
                    // named by strings.Rest.
                    Series seriesArtefact = new Series();
                    seriesArtefact.ChartType = SeriesChartType.Range;
                    seriesArtefact.Name = "Artefacts";
                    seriesArtefact.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Black);
                    chart1.Series.Add(seriesArtefact);

                    Series seriesPhaseAwake = new Series();
                    seriesPhaseAwake.ChartType = SeriesChartType.Range;
                    seriesPhaseAwake.Name = strings.Awake;
                    seriesPhaseAwake.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Green);
                    chart1.Series.Add(seriesPhaseAwake);

                    Series seriesPhaseExercise = new Series();
                    seriesPhaseExercise.ChartType = SeriesChartType.Range;
                    seriesPhaseExercise.Name = strings.Exercise;
                    seriesPhaseExercise.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Orange);
                    chart1.Series.Add(seriesPhaseExercise);

                    Series seriesPhaseSleeping = new Series();
                    seriesPhaseSleeping.ChartType = SeriesChartType.Range;
                    seriesPhaseSleeping.Name = strings.Sleep;
                    seriesPhaseSleeping.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Red);
                    chart1.Series.Add(seriesPhaseSleeping);

                    Series seriesPhaseRest = new Series();
                    seriesPhaseRest.ChartType = SeriesChartType.Range;
                    seriesPhaseRest.Name = strings.Rest;
                    seriesPhaseRest.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Blue);
                    chart1.Series.Add(seriesPhaseRest);

                    // count0 is the zero-based index of cpo. It is used to spot the final point,
                    // so that a phase band still open there gets closed.
                    int count0 = 0;
                    PhaseType lastPhaseType = PhaseType.Noone;
                    foreach (CurvePointOxi cpo in curvePoints)
                    {
                        series1.Points.AddXY(cpo.TimeStamp, cpo.SpO2);
                        // A zero SpO2 keeps its X position but is marked empty, so the line shows
                        // a gap instead of dropping to 0.
                        if (cpo.SpO2 == 0) series1.Points[series1.Points.Count - 1].IsEmpty = true;

                        if (chartType != ChartType.OXY_SpO2BpmHolter)
                        {
                            // Example: flags 0, 1, 1, 0 at t0 to t3 add a start point at t1. At t3
                            // they add a point at t2 and an empty point at t3, giving a band from
                            // t1 to t2 followed by a break before the next band.
                            if (cpo.DesaturationPoint == 1)
                            {
                                desatStrtTime = cpo.TimeStamp;
                                if (!startMin)
                                {
                                    series3.Points.AddXY(cpo.TimeStamp, "60,100");
                                    startMin = true;
                                }
                            }
                            else if (startMin)
                            {
                                // Closing pair: first the last flagged time, then the current time
                                // marked empty, so this band is not connected to the start point
                                // of the next run.
                                series3.Points.AddXY(desatStrtTime, "60,100");
                                series3.Points.AddXY(cpo.TimeStamp, "60,100");
                                series3.Points[series3.Points.Count - 1].IsEmpty = true;
                                startMin = false;
                            }
                        }


                        // Only these four phase types open or extend a band. A point with any
                        // other phase closes the open band.
                        if (cpo.PhaseType == PhaseType.Awake || cpo.PhaseType == PhaseType.Sleep
                            || cpo.PhaseType == PhaseType.Exercise || cpo.PhaseType == PhaseType.Baseline)
                        {

                            timeLastPhasePlotted = cpo.TimeStamp;

                            // lastPhaseType is fixed when the band opens. A direct switch from one
                            // of the four phases to another therefore keeps extending the first
                            // phase's band until a point outside the four arrives or the last
                            // point is reached.
                            if (!startMin1)
                            {
                                lastPhaseType = cpo.PhaseType;
                                switch (cpo.PhaseType)
                                {
                                    case PhaseType.Awake:
                                        seriesPhaseAwake.Points.AddXY(cpo.TimeStamp, "60,100");
                                        break;

                                    case PhaseType.Exercise:
                                        seriesPhaseExercise.Points.AddXY(cpo.TimeStamp, "60,100");
                                        break;

                                    case PhaseType.Sleep:
                                        seriesPhaseSleeping.Points.AddXY(cpo.TimeStamp, "60,100");
                                        break;

                                    case PhaseType.Baseline:
                                        seriesPhaseRest.Points.AddXY(cpo.TimeStamp, "60,100");
                                        break;
                                }
                                startMin1 = true;
                            }
                            else if (startMin1 && count0 == curvePoints.Count() - 1)
                            {
                                addPhaseEndPoint(lastPhaseType, timeLastPhasePlotted, cpo, 
                                    seriesPhaseAwake, seriesPhaseExercise, seriesPhaseSleeping, seriesPhaseRest);
                                    startMin1 = false;
                                    lastPhaseType = PhaseType.Noone;
                            }
                        }
                        else
                        {
                            // A point outside the four phases closes the open band at the time of
                            // the last phase point.
                            if (startMin1)
                            {
                                addPhaseEndPoint(lastPhaseType, timeLastPhasePlotted, cpo, 
                                    seriesPhaseAwake, seriesPhaseExercise, seriesPhaseSleeping, seriesPhaseRest);
                                startMin1 = false;
                                lastPhaseType = PhaseType.Noone;
                            }
                        }

                        // Artefact bands follow the same open and close pattern as the
                        // desaturation bands, but they are drawn in every SpO2 type, Holter
                        // included.
                        if (cpo.ArtefactPoint == 1)
                        {
                            artStrtTime = cpo.TimeStamp;

                            if (!startMinArt)
                            {
                                seriesArtefact.Points.AddXY(cpo.TimeStamp, "60,100");
                                startMinArt = true;
                            }
                        }
                        else if (startMinArt)
                        {
                            seriesArtefact.Points.AddXY(artStrtTime, "60,100");
                            seriesArtefact.Points.AddXY(cpo.TimeStamp, "60,100");
                            seriesArtefact.Points[seriesArtefact.Points.Count - 1].IsEmpty = true;
                            startMinArt = false;
                        }

                        count0++;
                    }

                    // Pulse rate is added in a second pass over the same points. Zero readings
                    // become gaps, as they do for SpO2.
                    foreach (CurvePointOxi cpo in curvePoints)
                    {
                        series2.Points.AddXY(cpo.TimeStamp, cpo.HeartRate);
                        if (cpo.HeartRate == 0) series2.Points[series2.Points.Count - 1].IsEmpty = true;
                    }


                    // A fixed purple strip between 90 and 95 on the SpO2 axis.
                    Series series4 = new Series();
                    series4.ChartType = SeriesChartType.Range;
                    series4.Name = "Series4";
                    series4.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Purple);
                    chart1.Series.Add(series4);

                    TimeSpan span = curvePoints[curvePoints.Count - 1].TimeStamp - curvePoints[0].TimeStamp;
                    // The strip is widened by 2% of the recording span on each side. For a
                    // one-hour recording, delay is 3600 × 0.02 = 72 seconds, so the strip runs
                    // from 72 s before the first point to 72 s after the last.
                    double delay = span.TotalSeconds * 0.02;
                    series4.Points.AddXY(curvePoints[0].TimeStamp.AddSeconds(-delay), 95, 90);
                    series4.Points.AddXY(curvePoints[curvePoints.Count - 1].TimeStamp.AddSeconds(delay), 95, 90);

                    // Oxygen-setting bars are added last, after all the band series.
                    CheckOxygenPhases(chart1, curvePoints);

                    return chart1;

                // Position view: each position value gets its own row, drawn as a Range band 0.25
                // above and 0.25 below the row's centre.
                case ChartType.OXY_Position:

                    series1.Color = System.Drawing.Color.FromArgb(99, 106, 119);
                    series1.ChartType = SeriesChartType.Range;
                    series1.BorderWidth = 2;
                    double y1 = 0.0;

                    series2.Color = System.Drawing.Color.FromArgb(29, 115, 255);
                    series2.ChartType = SeriesChartType.Range;
                    series2.BorderWidth = 2;
                    double y2 = 1.0;

                    series3.Color = System.Drawing.Color.FromArgb(95, 48, 226);
                    series3.ChartType = SeriesChartType.Range;
                    series3.BorderWidth = 2;
                    double y3 = 2.0;

                    Series seriesPos1 = new Series();
                    seriesPos1.ChartType = SeriesChartType.Range;
                    seriesPos1.Color = System.Drawing.Color.FromArgb(0, 228, 118);
                    seriesPos1.YValuesPerPoint = 2;
                    seriesPos1.BorderWidth = 2;
                    double y4 = 3.0;

                    Series seriesPos2 = new Series();
                    seriesPos2.ChartType = SeriesChartType.Range;
                    seriesPos2.Color = System.Drawing.Color.FromArgb(242, 192, 75);
                    seriesPos2.YValuesPerPoint = 2;
                    seriesPos2.BorderWidth = 2;
                    double y5 = 4.0;

                    Series seriesPos3 = new Series();
                    seriesPos3.ChartType = SeriesChartType.Range;
                    seriesPos3.Color = System.Drawing.Color.FromArgb(251, 56, 56);
                    seriesPos3.YValuesPerPoint = 2;
                    seriesPos3.BorderWidth = 2;
                    double y6 = 5.0;

                    double longWidth = 0.25;

                    chart1.Height = 175;
                    chart1.Width = 1170;

                    chartArea0.AxisX.MajorGrid.Enabled = false;
                    chartArea0.AxisX.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.LabelStyle.ForeColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.LabelStyle.Format = "HH:mm:ss";
                    // The X axis is pinned to the first and last timestamps, so the position bands
                    // get no padding, unlike the SpO2 strip.
                    chartArea0.AxisX.Minimum = (curvePoints[0] as CurvePointOxi).TimeStamp.ToOADate();
                    chartArea0.AxisX.Maximum = (curvePoints[curvePoints.Count - 1] as CurvePointOxi).TimeStamp.ToOADate();


                    // The maximum of 5.25 leaves room for the upper half of the Walk row, whose
                    // centre is at 5 (5 + 0.25).
                    chartArea0.AxisY.Maximum = 5.25;
                    chartArea0.AxisY.Minimum = 0;
                    chartArea0.AxisY.Interval = 1;
                    chartArea0.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
                    chartArea0.AxisY.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.Title = "Position";
                    chartArea0.AxisY.LabelStyle.ForeColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.TitleForeColor = System.Drawing.Color.Gray;

                    // The labels sit at the row centres 0 to 5 that the bands below use.
                    chartArea0.AxisY.CustomLabels.Add(0.00, 0.05, "Back");
                    chartArea0.AxisY.CustomLabels.Add(1.00, 1.05, "Left");
                    chartArea0.AxisY.CustomLabels.Add(2.00, 2.05, "Right");
                    chartArea0.AxisY.CustomLabels.Add(3.00, 3.05, "Front");
                    chartArea0.AxisY.CustomLabels.Add(4.00, 4.05, "Up");
                    chartArea0.AxisY.CustomLabels.Add(4.95, 5.00, "Walk");


                    chart1.Series.Add(seriesPos1);
                    chart1.Series.Add(seriesPos2);
                    chart1.Series.Add(seriesPos3);

                    // Position values map to rows in reverse order: 5 is Back at 0, 4 Left at 1, 3
                    // Right at 2, 2 Front at 3, 1 Up at 4 and 0 Walk at 5. A value outside 0 to 5
                    // is drawn in no row. The first point's band is opened here, before the loop.
                    int param = (int)(curvePoints[0] as CurvePointOxi).Position;
                    // timeStampCurrent is the opening time of the current run, and timeStampLast
                    // is the time of its latest matching point.
                    DateTime timeStampCurrent = (curvePoints[0] as CurvePointOxi).TimeStamp;
                    DateTime timeStampLast = (curvePoints[0] as CurvePointOxi).TimeStamp;
                    switch (param)
                    {
                        case 5:
                            series1.Points.AddXY(timeStampCurrent, y1 - longWidth, y1 + longWidth);
                            break;
                        case 4:
                            series2.Points.AddXY(timeStampCurrent, y2 - longWidth, y2 + longWidth);
                            break;
                        case 3:
                            series3.Points.AddXY(timeStampCurrent, y3 - longWidth, y3 + longWidth);
                            break;
                        case 2:
                            seriesPos1.Points.AddXY(timeStampCurrent, y4 - longWidth, y4 + longWidth);
                            break;
                        case 1:
                            seriesPos2.Points.AddXY(timeStampCurrent, y5 - longWidth, y5 + longWidth);
                            break;
                        case 0:
                            seriesPos3.Points.AddXY(timeStampCurrent, y6 - longWidth, y6 + longWidth);
                            break;
                    }

                    // Run-length pass. While the position stays the same, only timeStampLast
                    // advances. On a change, the old band closes at timeStampLast and is followed
                    // by a NaN point that breaks it; then a band for the new position opens at the
                    // current time. timeStampLast is advanced only on points that match the
                    // current run. Example: positions 5, 5, 4 at t0 to t2 give a Back band from t0
                    // to t1 and open a Left band at t2.
                    foreach (CurvePointOxi cpo in curvePoints)
                    {
                        int param2 = (int)cpo.Position;
                        if (param2 == param)
                        {
                            timeStampLast = cpo.TimeStamp;
                            continue;
                        }
                        switch (param)
                        {
                            case 5:
                                series1.Points.AddXY(timeStampLast, y1 - longWidth, y1 + longWidth);
                                series1.Points.AddXY(timeStampLast, double.NaN, double.NaN);
                                break;
                            case 4:
                                series2.Points.AddXY(timeStampLast, y2 - longWidth, y2 + longWidth);
                                series2.Points.AddXY(timeStampLast, double.NaN, double.NaN);
                                break;
                            case 3:
                                series3.Points.AddXY(timeStampLast, y3 - longWidth, y3 + longWidth);
                                series3.Points.AddXY(timeStampLast, double.NaN, double.NaN);
                                break;
                            case 2:
                                seriesPos1.Points.AddXY(timeStampLast, y4 - longWidth, y4 + longWidth);
                                seriesPos1.Points.AddXY(timeStampLast, double.NaN);
                                break;
                            case 1:
                                seriesPos2.Points.AddXY(timeStampLast, y5 - longWidth, y5 + longWidth);
                                seriesPos2.Points.AddXY(timeStampLast, double.NaN);
                                break;
                            case 0:
                                seriesPos3.Points.AddXY(timeStampLast, y6 - longWidth, y6 + longWidth);
                                seriesPos3.Points.AddXY(timeStampLast, double.NaN);
                                break;
                        }
                        timeStampCurrent = cpo.TimeStamp;
                        param = param2;
                        switch (param)
                        {
                            case 5:
                                series1.Points.AddXY(timeStampCurrent, y1 - longWidth, y1 + longWidth);
                                break;
                            case 4:
                                series2.Points.AddXY(timeStampCurrent, y2 - longWidth, y2 + longWidth);
                                break;
                            case 3:
                                series3.Points.AddXY(timeStampCurrent, y3 - longWidth, y3 + longWidth);
                                break;
                            case 2:
                                seriesPos1.Points.AddXY(timeStampCurrent, y4 - longWidth, y4 + longWidth);
                                break;
                            case 1:
                                seriesPos2.Points.AddXY(timeStampCurrent, y5 - longWidth, y5 + longWidth);
                                break;
                            case 0:
                                seriesPos3.Points.AddXY(timeStampCurrent, y6 - longWidth, y6 + longWidth);
                                break;
                        }
                    }
                    // Closes the band still open after the loop, using the last point's position
                    // and timeStampLast.
                    switch ((int)(curvePoints[curvePoints.Count - 1] as CurvePointOxi).Position)
                    {
                        case 5:
                            series1.Points.AddXY(timeStampLast, y1 - longWidth, y1 + longWidth);
                            series1.Points.AddXY(timeStampLast, double.NaN, double.NaN);
                            break;
                        case 4:
                            series2.Points.AddXY(timeStampLast, y2 - longWidth, y2 + longWidth);
                            series2.Points.AddXY(timeStampLast, double.NaN, double.NaN);
                            break;
                        case 3:
                            series3.Points.AddXY(timeStampLast, y3 - longWidth, y3 + longWidth);
                            series3.Points.AddXY(timeStampLast, double.NaN, double.NaN);
                            break;
                        case 2:
                            seriesPos1.Points.AddXY(timeStampLast, y4 - longWidth, y4 + longWidth);
                            seriesPos1.Points.AddXY(timeStampLast, double.NaN);
                            break;
                        case 1:
                            seriesPos2.Points.AddXY(timeStampLast, y5 - longWidth, y5 + longWidth);
                            seriesPos2.Points.AddXY(timeStampLast, double.NaN);
                            break;
                        case 0:
                            seriesPos3.Points.AddXY(timeStampLast, y6 - longWidth, y6 + longWidth);
                            seriesPos3.Points.AddXY(timeStampLast, double.NaN);
                            break;
                    }

                    // The template's prediction series have no role in this view and are removed
                    // before returning. The area series is looked up by the name
                    // seriesPredAreaName here.
                    chart1.Series.Remove(seriesPredLln);
                    chart1.Series.Remove(seriesPredUln);
                    chart1.Series.Remove(chart1.Series["seriesPredAreaName"]);
                    return chart1;
                // Movement view: VMU on the primary axis and a running step count on the secondary
                // axis.
                case ChartType.OXY_Vmu:
                    series1.BorderWidth = 2;
                    series1.Color = System.Drawing.Color.Red;
                    series2.BorderWidth = 2;
                    series2.Color = System.Drawing.Color.Black;

                    series2.YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
                    series1.ChartType = SeriesChartType.Line;
                    series2.ChartType = SeriesChartType.Line;

                    chart1.Height = 175;
                    chart1.Width = 1170;

                    chartArea0.AxisX.LabelStyle.Format = "HH:mm:ss";
                    chartArea0.AxisX.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.MajorGrid.Enabled = false;
                    chartArea0.AxisX.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.LabelStyle.ForeColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.Minimum = (curvePoints[0] as CurvePointOxi).TimeStamp.ToOADate();
                    chartArea0.AxisX.Maximum = (curvePoints[curvePoints.Count - 1] as CurvePointOxi).TimeStamp.ToOADate();
                    try
                    {
                        // The maximum is at least 200 and one step of 100 above the largest VMU.
                        // Example: a largest VMU of 150 is raised to 200, giving 200 / 100 × 100 +
                        // 100 = 300. If the expression throws, 300 is used instead.
                        chartArea0.AxisY.Maximum = ((((curvePoints.Cast<CurvePointOxi>().Max(p => p.VMU)) < 200 ? 200 : (curvePoints.Cast<CurvePointOxi>().Max(p => p.VMU))) / 100) * 100) + 100;
                    }
                    catch
                    {
                        chartArea0.AxisY.Maximum = 300;

                    }
                    chartArea0.AxisY.Minimum = 0;
                    chartArea0.AxisY.Interval = 100;
                    chartArea0.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
                    chartArea0.AxisY.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.Title = "Movements";
                    chartArea0.AxisY.LabelStyle.ForeColor = System.Drawing.Color.Red;
                    chartArea0.AxisY.TitleForeColor = System.Drawing.Color.Red;


                    // When there are no steps at all, the secondary axis is fixed at 0 to 50,
                    // giving the flat zero step line a defined scale. Otherwise the axis limits
                    // stay as the template has them.
                    if (!curvePoints.Cast<CurvePointOxi>().Any(p => p.WalkStepIncrement != 0))
                    {
                        chartArea0.AxisY2.Maximum = 50;
                        chartArea0.AxisY2.Minimum = 0;
                    }

                    chartArea0.AxisY2.MajorGrid.Enabled = false;
                    chartArea0.AxisY2.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY2.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY2.Title = "Steps";

                    // VMU values are plotted as they are. Unlike SpO2 and pulse, a zero is not
                    // turned into a gap.
                    foreach (CurvePointOxi cpo in curvePoints)
                    {
                        series1.Points.AddXY(cpo.TimeStamp, cpo.VMU);
                    }

                    int wsum = 0;

                    foreach (CurvePointOxi cpo in curvePoints)
                    {
                        // Only the low four bits of each increment are added, so each point adds 0
                        // to 15 steps. Example: increments 3, 0, 18 give running totals 3, 3, 5,
                        // because 18 & 0xf is 2.
                        wsum += cpo.WalkStepIncrement & 0xf;
                        series2.Points.AddXY(cpo.TimeStamp, wsum);
                    }
                    return chart1;

                    // Same SpO2 and pulse axes as the first case, plus a Rest band until walking
                    // starts and a Recovery band from the first Recovery point to the end.
                    case ChartType.OXY_SpO2BpmWithPhase:

                    // Artefact bands here use their own series and open-run flag, with the same
                    // open and close pattern as the first case.
                    Series seriesArtefact1 = new Series();
                    seriesArtefact1.ChartType = SeriesChartType.Range;
                    seriesArtefact1.Name = "Artefacts";
                    seriesArtefact1.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Black);
                    chart1.Series.Add(seriesArtefact1);

                    bool startMin10 = false;
                    DateTime artStrtTime1 = curvePoints[0].TimeStamp;

                    series1.BorderWidth = 2;
                    series1.Color = System.Drawing.Color.Purple;
                    series2.BorderWidth = 2;
                    series2.Color = System.Drawing.Color.Blue;

                    series2.YAxisType = System.Windows.Forms.DataVisualization.Charting.AxisType.Secondary;
                    series1.ChartType = SeriesChartType.Line;
                    series2.ChartType = SeriesChartType.Line;

                    series3.ChartType = SeriesChartType.Range;
                    series3.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Red);

                    chart1.Height = 175;
                    chart1.Width = 955;

                    chartArea0.AxisX.MajorGrid.Enabled = false;
                    chartArea0.AxisX.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.LabelStyle.ForeColor = System.Drawing.Color.Gray;
                    chartArea0.AxisX.LabelStyle.Format = "HH:mm:ss";

                    chartArea0.AxisY.Maximum = 100;
                    chartArea0.AxisY.Minimum = 60;
                    chartArea0.AxisY.Interval = 5;
                    chartArea0.AxisY.MajorGrid.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY.MajorGrid.LineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Dot;
                    chartArea0.AxisY.Title = "% SpO2";
                    chartArea0.AxisY.LabelStyle.ForeColor = System.Drawing.Color.Purple;
                    chartArea0.AxisY.TitleForeColor = System.Drawing.Color.Purple;

                    chartArea0.AxisY2.Maximum = 200;
                    chartArea0.AxisY2.Minimum = 40;
                    chartArea0.AxisY2.Interval = 20;
                    chartArea0.AxisY2.MajorGrid.Enabled = false;
                    chartArea0.AxisY2.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY2.MajorTickMark.LineColor = System.Drawing.Color.Gray;
                    chartArea0.AxisY2.Title = strings.PulseRate;
                    chartArea0.AxisY2.LabelStyle.ForeColor = System.Drawing.Color.Blue;
                    chartArea0.AxisY2.TitleForeColor = System.Drawing.Color.Blue;

                    bool startMin2 = false;
                    DateTime desatStrtTime1 = curvePoints[0].TimeStamp;
                    foreach (CurvePointOxi cpo in curvePoints)
                    {
                        series1.Points.AddXY(cpo.TimeStamp, cpo.SpO2);
                        if (cpo.SpO2 == 0) series1.Points[series1.Points.Count - 1].IsEmpty = true;

                        // Desaturation bands are drawn only when no oxiSection was passed.
                        if (oxiSection == null)
                        {
                            if (cpo.DesaturationPoint == 1)
                            {
                                desatStrtTime1 = cpo.TimeStamp;
                                if (!startMin2)
                                {
                                    series3.Points.AddXY(cpo.TimeStamp, "60,100");
                                    startMin2 = true;
                                }
                            }
                            else if (startMin2)
                            {
                                series3.Points.AddXY(desatStrtTime1, "60,100");
                                series3.Points.AddXY(cpo.TimeStamp, "60,100");
                                series3.Points[series3.Points.Count - 1].IsEmpty = true;
                                startMin2 = false;
                            }
                        }

                        if (cpo.ArtefactPoint == 1)
                        {
                            artStrtTime1 = cpo.TimeStamp;

                            if (!startMin10)
                            {
                                seriesArtefact1.Points.AddXY(cpo.TimeStamp, "60,100");
                                startMin10 = true;
                            }
                        }
                        else if (startMin10)
                        {
                            seriesArtefact1.Points.AddXY(artStrtTime1, "60,100");
                            seriesArtefact1.Points.AddXY(cpo.TimeStamp, "60,100");
                            seriesArtefact1.Points[seriesArtefact1.Points.Count - 1].IsEmpty = true;
                            startMin10 = false;
                        }
                    }

                    // The Rest and Recovery bands span 0 to 100 on the primary axis, so they cover
                    // the whole 60 to 100 SpO2 range visible in this view.
                    Series seriesPhaseRest1 = new Series();
                    seriesPhaseRest1.ChartType = SeriesChartType.Range;
                    seriesPhaseRest1.Name = "Rest";
                    seriesPhaseRest1.Color = System.Drawing.Color.FromArgb(40, System.Drawing.Color.Blue);
                    chart1.Series.Add(seriesPhaseRest1);

                    Series seriesPhaseRecover1 = new Series();
                    seriesPhaseRecover1.ChartType = SeriesChartType.Range;
                    seriesPhaseRecover1.Name = "Recovery";
                    seriesPhaseRecover1.Color = System.Drawing.Color.FromArgb(70, System.Drawing.Color.Pink);
                    chart1.Series.Add(seriesPhaseRecover1);

                    // The Rest band opens 2% of the span before the first point, matching the
                    // padding of the 90 to 95 strip. span and delay reuse the variables declared
                    // in the first case.
                    span = curvePoints[curvePoints.Count - 1].TimeStamp - curvePoints[0].TimeStamp;
                    delay = span.TotalSeconds * 0.02;
                    seriesPhaseRest1.Points.AddXY(curvePoints[0].TimeStamp.AddSeconds(-delay), 0, 100);

                    bool restStopFlag = false;

                    bool recoverStartFlag = false;

                    int count = 0;

                    foreach (CurvePointOxi cpo in curvePoints)
                    {
                        series2.Points.AddXY(cpo.TimeStamp, cpo.HeartRate);
                        if (cpo.HeartRate == 0) series2.Points[series2.Points.Count - 1].IsEmpty = true;

                        // The Rest band is closed only once, at the point before the first Walk
                        // point, or at the first point when walking starts at index 0. If there is
                        // no Walk point, the band keeps only its opening point.
                        if (cpo.PhaseType == PhaseType.Walk && !restStopFlag)
                        {
                            restStopFlag = true;
                            seriesPhaseRest1.Points.AddXY(curvePoints[Math.Max(count - 1, 0)].TimeStamp, 0, 100);
                        }
                        // The Recovery band is opened and closed in one step, from the first
                        // Recovery point to 2% of the span past the last point. Later Recovery
                        // points add nothing.
                        if (cpo.PhaseType == PhaseType.Recovery && !recoverStartFlag)
                        {
                            recoverStartFlag = true;
                            seriesPhaseRecover1.Points.AddXY(curvePoints[count].TimeStamp, 0, 100);

                            span = curvePoints[curvePoints.Count - 1].TimeStamp - curvePoints[0].TimeStamp;
                            delay = span.TotalSeconds * 0.02;
                            seriesPhaseRecover1.Points.AddXY(curvePoints[curvePoints.Count - 1].TimeStamp.AddSeconds(delay), 0, 100);
                        }
                        count++;
                    }

                    // The same 90 to 95 strip as in the first case, also named Series4. Only one
                    // of the two is created per call.
                    Series series40 = new Series();
                    series40.ChartType = SeriesChartType.Range;
                    series40.Name = "Series4";
                    series40.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Purple);
                    chart1.Series.Add(series40);

                    span = curvePoints[curvePoints.Count - 1].TimeStamp - curvePoints[0].TimeStamp;
                    delay = span.TotalSeconds * 0.02;
                    series40.Points.AddXY(curvePoints[0].TimeStamp.AddSeconds(-delay), 95, 90);
                    series40.Points.AddXY(curvePoints[curvePoints.Count - 1].TimeStamp.AddSeconds(delay), 95, 90);

                    CheckOxygenPhases(chart1, curvePoints);

                    return chart1;

                // Any other chart type is rejected rather than returning an unconfigured chart.
                default:
                    throw new ArgumentException("Wrong chartType!");
            }
        }

        /// <summary>
        /// Pairs chartModels[i] with oxiSections[i] and builds each chart from its section alone,
        /// with no session, so the phase view skips desaturation bands. chartModels needs at least
        /// as many entries as oxiSections. An empty section gives a null entry, which keeps the
        /// result aligned with the input indices.
        /// </summary>
        internal static List<Chart> GetHolterCharts(List<Chart> chartModels, List<List<CurvePoint>> oxiSections, 
            ChartType chartType)
        {
            List<Chart> holterCharts = new List<Chart>();

            for (int i = 0; i < oxiSections.Count; i++)
                holterCharts.Add(GetChart(chartModels[i], chartType, null, oxiSections[i]));

            return holterCharts;

        }


        /// <summary>
        /// Closes an open phase band. It adds a point at lastTimePhasePlotted, then one at cpo's
        /// time marked empty, so the band stops at the last phase point and is not joined to the
        /// next band in the same series. Noone, or any phase type other than the four handled, adds
        /// nothing.
        /// </summary>
        internal static void addPhaseEndPoint(PhaseType lastPhaseType, DateTime lastTimePhasePlotted, 
        CurvePointOxi cpo, 
        Series seriesPhaseAwake, Series seriesPhaseExercise, Series seriesPhaseSleeping, Series seriesPhaseRest)
        {
            switch (lastPhaseType)
            {
                case PhaseType.Awake:
                    seriesPhaseAwake.Points.AddXY(lastTimePhasePlotted, 
                        "60,100");
                    seriesPhaseAwake.Points.AddXY(cpo.TimeStamp, "60,100");
                    seriesPhaseAwake.Points[seriesPhaseAwake.Points.Count - 1].IsEmpty = true;
                    break;

                case PhaseType.Exercise:
                    seriesPhaseExercise.Points.AddXY(lastTimePhasePlotted, 
                        "60,100");
                    seriesPhaseExercise.Points.AddXY(cpo.TimeStamp, "60,100");
                    seriesPhaseExercise.Points[seriesPhaseExercise.Points.Count - 1].IsEmpty = true;
                    break;

                case PhaseType.Sleep:
                    seriesPhaseSleeping.Points.AddXY(lastTimePhasePlotted, 
                        "60,100");
                    seriesPhaseSleeping.Points.AddXY(cpo.TimeStamp, "60,100");
                    seriesPhaseSleeping.Points[seriesPhaseSleeping.Points.Count - 1].IsEmpty = true;
                    break;

                case PhaseType.Baseline:
                    seriesPhaseRest.Points.AddXY(lastTimePhasePlotted, "60,100");
                    seriesPhaseRest.Points.AddXY(cpo.TimeStamp, "60,100");
                    seriesPhaseRest.Points[seriesPhaseRest.Points.Count - 1].IsEmpty = true;
                    break;
            }
        }

        /// <summary>
        /// Groups consecutive points with the same nonzero Oxygen into runs and draws one bar per
        /// run through AddOxiEndPoint. mark1 and mark2 hold the run's first and latest times as OLE
        /// Automation dates. A run ends when Oxygen changes, drops to 0 or the last point is
        /// reached. The bar name uses count0, the one-based index of the point that ended the run,
        /// which keeps names distinct within a call. Example: Oxygen 0, 20, 20, 30, 0 draws a 2
        /// L/min bar from the 2nd to the 3rd time, then a zero-length 3 L/min bar at the 4th.
        /// </summary>
        internal static void CheckOxygenPhases(Chart chart, List<CurvePoint> curvePoints)
        {
            int count0 = 0;
            int i = 2;
            double mark1 = 0.0;
            double mark2 = 0.0;
            double lastOxygen = 0.0;

            foreach (CurvePoint cp in curvePoints)
            {
                CurvePointOxi cpo = cp as CurvePointOxi;
                count0++;

                // The last point is left to the second branch, which closes the run at mark2
                // without extending it to that point's time.
                if (cpo.Oxygen != 0 && count0 < curvePoints.Count())
                {
                    // A lastOxygen of 0 means no run is open, so this point starts one.
                    if (lastOxygen == 0)
                    {
                        lastOxygen = cpo.Oxygen;
                        mark1 = cpo.TimeStamp.ToOADate();
                        mark2 = mark1;
                    }
                    else if (lastOxygen == cpo.Oxygen)
                    {
                        mark2 = cpo.TimeStamp.ToOADate();
                    }
                    else
                    {
                        AddOxiEndPoint(lastOxygen, chart, count0, mark1, mark2);
                        lastOxygen = cpo.Oxygen;
                        mark1 = cpo.TimeStamp.ToOADate();
                        mark2 = mark1;
                        i++;
                    }
                }
                else if (cpo.Oxygen != 0 && count0 == curvePoints.Count())
                {
                    AddOxiEndPoint(lastOxygen, chart, count0, mark1, mark2);
                    lastOxygen = 0;
                    i++;
                }
                else if (lastOxygen != 0)
                {
                    AddOxiEndPoint(lastOxygen, chart, count0, mark1, mark2);
                    lastOxygen = 0;
                    i++;
                }
            }
        }

        /// <summary>
        /// Turns an oxygen value into a bar label and hands the OLE Automation dates carried in
        /// startOxygen and endOxygen to AddGantt as DateTimes. Values above 150 are shown as a
        /// bolus: 155 becomes 5 Bolus. Other values are divided by ten as L/min: 25 becomes 2.5
        /// L/min. The number text follows the current culture's ToString formatting.
        /// </summary>
        internal static void AddOxiEndPoint(double lastOxygen, Chart chart, int ind, double startOxygen, double endOxygen)
        {
            string strVal;
            if (lastOxygen > 150)
            {
                strVal = (lastOxygen - 150).ToString() + " Bolus";
            }
            else
            {
                strVal = ((lastOxygen) / 10).ToString() + " L/min";
            }

            AddGantt(chart, DateTime.FromOADate(startOxygen), DateTime.FromOADate(endOxygen), ind, strVal);
        }

        /// <summary>
        /// Adds one grey Range series named Phase_ followed by nb, spanning 60 to 70 on the primary
        /// axis from startTime to endTime, plus an annotation holding text. Series names must be
        /// unique within the chart, which is why nb comes from the caller's distinct point index.
        /// </summary>
        internal static void AddGantt(Chart chart, DateTime startTime, DateTime endTime, int nb, string text)
        {

            Series gantts = new Series();
            gantts.ChartType = SeriesChartType.Range;
            gantts.Name = "Phase_" + nb.ToString();
            gantts.Color = System.Drawing.Color.FromArgb(50, System.Drawing.Color.Black);
            chart.Series.Add(gantts);
            gantts.Points.AddXY(startTime, 70, 60.0);
            gantts.Points.AddXY(endTime, 70, 60.0);

            TextAnnotation tan = new TextAnnotation();
            tan.Text = text;
            // The midpoint is computed in OLE Automation date units: X values of 0.5 and 0.6 give
            // 0.55. Both points must already be added before this line reads them.
            double mid = gantts.Points[0].XValue + (gantts.Points[1].XValue - gantts.Points[0].XValue) / 2.0;
            tan.AnchorDataPoint = gantts.Points[0];
            tan.AnchorX = mid;
            tan.AnchorY = 60.0;
            tan.ForeColor = System.Drawing.Color.Black;
            chart.Annotations.Add(tan);
            tan.Visible = true;
        }



    }
}
