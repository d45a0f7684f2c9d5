/*
 * Builds hidden WinForms charts for spirometry and oximetry sessions and renders them to in-memory
 * image streams. GetChart picks a preset series layout based on the session's subtype. It then
 * hands the chart to the spiro or oxi utility to be filled with data. The public GetImage
 * overloads save that chart as an image and dispose it. The Holter path creates one blank chart
 * per oxi section and lets the oxi utility fill them. It then renders every returned chart and
 * disposes all of them. The Initialize methods set only series names, types, styles, fonts and the
 * order series are added, which is the order they are drawn in.
 */
using JalbeRo.Enums;
using BradeRio;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;

namespace RenraLio
{
	public static class WinFormChartUtility
	{
		/// <summary>
		/// Always renders a PNG without the predicted area. SaveImage leaves the MemoryStream's
		/// position at its end, so a reader must seek to zero first.
		/// </summary>
		public static Stream GetImage(ChartType chartType, Session session)
		{
			// The image bytes live in the stream, so the chart can be disposed before the stream
			// is returned.
			using (var chart = GetChart(chartType, session, false))
			{
				return GetImage(chart, ChartImageFileFormat.PNG);
			}
		}

		/// <summary>
		/// usePredictedCurve is forwarded to GetChart as its usePredictedArea flag. The caller owns
		/// the returned stream and must dispose it.
		/// </summary>
		public static Stream GetImage(ChartType chartType, Session session, ChartImageFileFormat fileFormat, bool usePredictedCurve = false)
		{
			using (var chart = GetChart(chartType, session, usePredictedCurve))
			{
				return GetImage(chart, fileFormat);
			}
		}

		/// <summary>
		/// Returns one stream per chart from GetHolterCharts, in the same order. Rendering happens
		/// before disposal because a disposed chart cannot be saved.
		/// </summary>
		public static List<Stream> GetHolterChartsImages(List<List<CurvePoint>> oxiSections, ChartType chartType)
		{
			var charts = GetHolterCharts(oxiSections, chartType);
			var images = GetImages(charts);
			// The null-conditional call skips any null entries in the returned chart list.
			charts.ForEach(chart => chart?.Dispose());
			return images;
		}

		/// <summary>
		/// Returns null when the session is neither SessionSpiro nor SessionOxi, including when it
		/// is null, because both type patterns fail.
		/// </summary>
		internal static Chart GetChart(ChartType chartType, Session session, bool usePredictedArea)
		{
			Chart newChart = null;

			if (session is SessionSpiro spiroSession)
			{
				// Only enabled, undeleted trials marked Post are kept. The same list is also
				// passed to the spiro utility.
				var testTrialType = spiroSession.GetEnabledAndUndeletedTrials().Where(t => t.PrePostTrial == PrePostTrialCode.Post).ToList();
				// For example, two post trials give withPost true, and zero give false. This flag
				// fixes which of Series1 and Series2 is drawn on top.
				var withPost = testTrialType.Count > 0 ? true : false;
				newChart = InitializeChart(withPost);
				WinFormSpiroChartUtility.GetChart(newChart, chartType, spiroSession, testTrialType, usePredictedArea);
			}
			else if (session is SessionOxi oxiSession)
			{
				// Oxi charts always use the withPost layout, and no trial list is passed (null).
				newChart = InitializeChart(true);
				WinFormOxiChartUtility.GetChart(newChart, chartType, oxiSession, null);
			}

			return newChart;
		}

		/// <summary>
		/// Creates exactly as many blank charts as there are sections, in the same order. An empty
		/// section list yields an empty chart list. The result is whatever the oxi utility returns.
		/// </summary>
		internal static List<Chart> GetHolterCharts(List<List<CurvePoint>> oxiSections, ChartType chartType)
		{

			List<Chart> charts = new List<Chart>();

			foreach (var section in oxiSections)
			{
				charts.Add(InitializeChart(true));
			}
			return WinFormOxiChartUtility.GetHolterCharts(charts, oxiSections, chartType);

		}

		/// <summary>
		/// Creates three line series with fixed styles, plus one configured chart area. The chart
		/// stays hidden because it is used only for rendering.
		/// </summary>
		internal static Chart InitializeBronchoChallengeChart(SessionSpiro sessionSpiro)
		{
			ChartArea chartArea = new ChartArea() { Name = "ChartArea1BronchoChallenge" };
			Chart chart = new Chart();
			Series series1 = new Series() { Name = "fev1FallCurve" };
			Series series2 = new Series() { Name = "step1TrialCurve" };
			Series series3 = new Series() { Name = "fall20percentCurve" };

			series1.ChartType = SeriesChartType.Line;
			series2.ChartType = SeriesChartType.Line;
			series3.ChartType = SeriesChartType.Line;

			ConfigureChartArea(chartArea);

			series1.Color = Color.Red;
			// Only the first series gets markers: 8-pixel blue circles on a red line.
			series1.MarkerStyle = MarkerStyle.Circle;
			series1.MarkerColor = Color.Blue;
			series1.MarkerSize = 8;

			series3.Color = Color.Blue;

			series2.Color = Color.Violet;
			series2.BorderDashStyle = ChartDashStyle.Dash;
			series2.BorderWidth = 2;

			chart.Series.Add(series1);
			chart.Series.Add(series2);
			chart.Series.Add(series3);

			chart.ChartAreas.Add(chartArea);
			chart.Visible = false;

			return chart;
		}

		/// <summary>
		/// Creates three spline data series and three predicted series: the lower limit, the upper
		/// limit and a shaded area. withPost only changes the order Series1 and Series2 are added.
		/// </summary>
		internal static Chart InitializeChart(bool withPost)
		{
			ChartArea chartArea = new ChartArea() { Name = "ChartArea1" };
			Chart chart = new Chart();
			Series series1 = new Series() { Name = "Series1" };
			Series series2 = new Series() { Name = "Series2" };
			Series series3 = new Series() { Name = "Series3" };
			Series seriesLln = new Series() { Name = "seriesPredLln" };
			Series seriesUln = new Series() { Name = "seriesPredUln" };
			Series seriesPredArea = new Series() { Name = "seriesPredAreaName" };

			series1.ChartType = SeriesChartType.Spline;
			series2.ChartType = SeriesChartType.Spline;
			series3.ChartType = SeriesChartType.Spline;
			seriesLln.ChartType = SeriesChartType.Line;
			seriesUln.ChartType = SeriesChartType.Line;
			seriesPredArea.ChartType = SeriesChartType.Area;

			ConfigureChartArea(chartArea);

			seriesUln.Color = Color.DarkGray;
			seriesUln.BorderDashStyle = ChartDashStyle.Dash;
			seriesUln.BorderWidth = 2;

			seriesLln.Color = Color.DarkGray;
			seriesLln.BorderDashStyle = ChartDashStyle.Dash;
			seriesLln.BorderWidth = 2;

			// An alpha of 30 out of 255 makes the predicted area a faint translucent grey.
			seriesPredArea.Color = Color.FromArgb(30, Color.Black);

			// The predicted area is added first, so it is drawn beneath the limit lines and the
			// curves.
			chart.Series.Add(seriesPredArea);
			chart.Series.Add(seriesLln);
			chart.Series.Add(seriesUln);
			chart.Series.Add(series3);

			// Without post trials, Series1 is added last and drawn over Series2. With post trials,
			// Series2 is on top.
			if (!withPost)
			{
				chart.Series.Add(series2);
				chart.Series.Add(series1);
			}
			else
			{
				chart.Series.Add(series1);
				chart.Series.Add(series2);

			}
			chart.ChartAreas.Add(chartArea);
			chart.Visible = false;

			return chart;
		}

		/// <summary>
		/// Creates sixteen spline series, eight pre and eight post, plus the same three predicted
		/// series as InitializeChart.
		/// </summary>
		internal static Chart InitializeAllCurvesChart(bool withPost)
		{
			ChartArea chartArea = new ChartArea() { Name = "ChartArea1" };
			Chart chart = new Chart();

			Series seriesPre1 = new Series() { Name = "BestPre1" };
			Series seriesPre2 = new Series() { Name = "BestPre2" };
			Series seriesPre3 = new Series() { Name = "BestPre3" };
			Series seriesPre4 = new Series() { Name = "BestPre4" };
			Series seriesPre5 = new Series() { Name = "BestPre5" };
			Series seriesPre6 = new Series() { Name = "BestPre6" };
			Series seriesPre7 = new Series() { Name = "BestPre7" };
			Series seriesPre8 = new Series() { Name = "BestPre8" };
			Series seriesPost1 = new Series() { Name = "BestPost1" };
			Series seriesPost2 = new Series() { Name = "BestPost2" };
			Series seriesPost3 = new Series() { Name = "BestPost3" };
			Series seriesPost4 = new Series() { Name = "BestPost4" };
			Series seriesPost5 = new Series() { Name = "BestPost5" };
			Series seriesPost6 = new Series() { Name = "BestPost6" };
			Series seriesPost7 = new Series() { Name = "BestPost7" };
			Series seriesPost8 = new Series() { Name = "BestPost8" };
			Series seriesLln = new Series() { Name = "seriesPredLln" };
			Series seriesUln = new Series() { Name = "seriesPredUln" };
			Series seriesPredArea = new Series() { Name = "seriesPredAreaName" };

			// Only the sixteen trial series become splines; the limits and the area are given
			// their own types just below.
			foreach (var series in new[] { seriesPre1, seriesPre2, seriesPre3, seriesPre4, seriesPre5, seriesPre6, seriesPre7, seriesPre8,
				seriesPost1, seriesPost2, seriesPost3, seriesPost4, seriesPost5, seriesPost6, seriesPost7, seriesPost8 })
				series.ChartType = SeriesChartType.Spline;

			seriesUln.ChartType = SeriesChartType.Line;
			seriesLln.ChartType = SeriesChartType.Line;
			seriesPredArea.ChartType = SeriesChartType.Area;

			ConfigureChartArea(chartArea);

			seriesUln.Color = Color.DarkGray;
			seriesUln.BorderDashStyle = ChartDashStyle.Dash;
			seriesUln.BorderWidth = 2;

			seriesLln.Color = Color.DarkGray;
			seriesLln.BorderDashStyle = ChartDashStyle.Dash;
			seriesLln.BorderWidth = 2;

			seriesPredArea.Color = Color.FromArgb(30, Color.Black);

			chart.Series.Add(seriesPredArea);
			chart.Series.Add(seriesLln);
			chart.Series.Add(seriesUln);
			// We add all PRE curves BEFORE post since add series overlay each other.
			chart.Series.Add(seriesPre1);
			chart.Series.Add(seriesPre2);
			chart.Series.Add(seriesPre3);
			chart.Series.Add(seriesPre4);
			chart.Series.Add(seriesPre5);
			chart.Series.Add(seriesPre6);
			chart.Series.Add(seriesPre7);
			chart.Series.Add(seriesPre8);
			chart.Series.Add(seriesPost1);
			chart.Series.Add(seriesPost2);
			chart.Series.Add(seriesPost3);
			chart.Series.Add(seriesPost4);
			chart.Series.Add(seriesPost5);
			chart.Series.Add(seriesPost6);
			chart.Series.Add(seriesPost7);
			chart.Series.Add(seriesPost8);

			chart.ChartAreas.Add(chartArea);
			chart.Visible = false;

			return chart;
		}

		/// <summary>
		/// Creates ten spline series with default colours and no predicted series.
		/// </summary>
		internal static Chart InitializeFvcChronologyChart()
		{
			ChartArea chartArea = new ChartArea() { Name = "ChartArea1" };
			Chart chart = new Chart();
			Series series1 = new Series() { Name = "Series1" };
			Series series2 = new Series() { Name = "Series2" };
			Series series3 = new Series() { Name = "Series3" };
			Series series4 = new Series() { Name = "Series4" };
			Series series5 = new Series() { Name = "Series5" };
			Series series6 = new Series() { Name = "Series6" };
			Series series7 = new Series() { Name = "Series7" };
			Series series8 = new Series() { Name = "Series8" };
			Series series9 = new Series() { Name = "Series9" };
			Series series10 = new Series() { Name = "Series10" };

			series1.ChartType = SeriesChartType.Spline;
			series2.ChartType = SeriesChartType.Spline;
			series3.ChartType = SeriesChartType.Spline;
			series4.ChartType = SeriesChartType.Spline;
			series5.ChartType = SeriesChartType.Spline;
			series6.ChartType = SeriesChartType.Spline;
			series7.ChartType = SeriesChartType.Spline;
			series8.ChartType = SeriesChartType.Spline;
			series9.ChartType = SeriesChartType.Spline;
			series10.ChartType = SeriesChartType.Spline;

			ConfigureChartArea(chartArea);

			chart.Series.Add(series1);
			chart.Series.Add(series2);
			chart.Series.Add(series3);
			chart.Series.Add(series4);
			chart.Series.Add(series5);
			chart.Series.Add(series6);
			chart.Series.Add(series7);
			chart.Series.Add(series8);
			chart.Series.Add(series9);
			chart.Series.Add(series10);

			chart.ChartAreas.Add(chartArea);
			chart.Visible = false;

			return chart;
		}

		/// <summary>
		/// The format goes through the ToWinFormFormat extension before saving. The stream is left
		/// open and unrewound for the caller to dispose.
		/// </summary>
		internal static Stream GetImage(Chart chart, ChartImageFileFormat fileFormat = ChartImageFileFormat.PNG)
		{
			var stream = new MemoryStream();

			var imageFormat = fileFormat.ToWinFormFormat();

			chart.SaveImage(stream, imageFormat);
			return stream;
		}

		/// <summary>
		/// Returns one stream per chart, in list order. Every chart entry must be non-null, because
		/// each one is saved directly.
		/// </summary>
		internal static List<Stream> GetImages(List<Chart> charts, ChartImageFileFormat fileFormat = ChartImageFileFormat.PNG)
		{
			List<Stream> streams = new List<Stream>();
			for (int index = 0; index < charts.Count; index++)
			{
				var stream = new MemoryStream();

				var imageFormat = fileFormat.ToWinFormFormat();

				charts[index].SaveImage(stream, imageFormat);
				streams.Add(stream);
			}
			return streams;
		}

		/// <summary>
		/// Sets Arial fonts on the X, Y and secondary Y axes: 9.75 point for labels and 12 point
		/// for titles. Each call creates six new Font objects.
		/// </summary>
		private static void ConfigureChartArea(ChartArea chartArea)
		{
			chartArea.AxisX.LabelStyle.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			chartArea.AxisX.TitleFont = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			chartArea.AxisY.LabelStyle.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			chartArea.AxisY.TitleFont = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			chartArea.AxisY2.LabelStyle.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
			chartArea.AxisY2.TitleFont = new Font("Arial", 12F, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
		}
	}
}
