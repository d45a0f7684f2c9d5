using RenraLio.Services;
using JalbeRo.Services;
using BradeRio;
using ValneviaUtilities.Visual;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace RenraLio.Interfaces
{
  /// <summary>
  /// Interface Chart  
  /// </summary>
  public interface IChart
  {
    /// <summary>
    /// Set UI property of chart
    /// </summary>
    /// <param name="chartConfiguration"></param>
    void Initialize(ChartConfiguration chartConfiguration);

    /// <summary>
    /// GenerateService
    /// </summary>
    /// <param name="session"></param>
    /// <param name="colorLines"></param>
    /// <returns></returns>
    ValneviaChartService GenerateService(Session session, Dictionary<int, ColorWrapper> colorLines);

    /// <summary>
    /// SetLineColor
    /// </summary>
    /// <param name="seriesIdentity"></param>
    /// <param name="color"></param>
    void SetLineColor(int seriesIdentity, ColorWrapper color);

    /// <summary>
    /// SetLineThickness
    /// </summary>
    /// <param name="seriesIdentity"></param>
    /// <param name="thickness"></param>
    void SetLineThickness(int seriesIdentity, double thickness);

    /// <summary>
    /// AddSeries
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="axes"></param>
    /// <param name="dash"></param>
    /// <param name="trialId"></param>
    /// <param name="seriesLineWidth"></param>
    void AddSeries(int tag, int? axes, bool dash, int trialId, double seriesLineWidth = 0);

    /// <summary>
    /// AddLineSeries
    /// </summary>
    /// <param name="tag"></param>
    void AddLineSeries(int tag);

    /// <summary>
    /// AddAreaSerie
    /// </summary>
    /// <param name="tag"></param>
    void AddAreaSerie(int tag);

    /// <summary>
    /// AddOxyLine
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="axes"></param>
    /// <param name="dash"></param>
    /// <param name="trialId"></param>
    void AddOxyLine(int tag, int? axes, bool dash, int trialId = 0);

    /// <summary>
    /// AddBar
    /// </summary>
    /// <param name="tag"></param>
    void AddBar(int tag);

    /// <summary>
    /// AddBand
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="resize"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <param name="colorFill"></param>
    /// <param name="colorStroke"></param>
    /// <param name="axis"></param>
    /// <param name="text"></param>
    /// <param name="trasparency"></param>
    void AddBand(Tuple<int, object> tag, Tuple<bool, bool> resize, double start, double end,
      Color colorFill, Color colorStroke, int axis, string text, int trasparency);

    /// <summary>
    /// RemoveBand
    /// </summary>
    /// <param name="sender"></param>
    void RemoveBand(object sender);

    /// <summary>
    /// Add
    /// </summary>
    /// <param name="lineType">the target line series</param>
    /// <param name="x"></param>
    /// <param name="y">set y values for area</param>
    void AddPoint(int lineType, float x, float? y = null);

    /// <summary>
    /// AddPoint overriden
    /// </summary>
    /// <param name="lineType"></param>
    /// <param name="value"></param>
    /// <param name="y"></param>
    void AddPoint(int lineType, DateTime value, float? y);

    /// <summary>
    /// ShowLineSeriesPointsAndMarks
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="hideFirstPoint"></param>
    void ShowLineSeriesPointsAndMarks(int tag, bool hideFirstPoint = true);

    /// <summary>
    /// AddTransparentPoint
    /// </summary>
    /// <param name="lineTag"></param>
    /// <param name="value"></param>
    /// <param name="y"></param>
    void AddTransparentPoint(int lineTag, DateTime value, float? y);

    /// <summary>
    /// AddColoredPoint
    /// </summary>
    /// <param name="lineTag"></param>
    /// <param name="value"></param>
    /// <param name="y"></param>
    /// <param name="pointColor"></param>
    void AddColoredPoint(int lineTag, DateTime value, float? y, Color pointColor);

    /// <summary>
    /// AddCustomHorizontalAxis
    /// </summary>
    /// <param name="extremes"></param>
    void AddCustomHorizontalAxis((double min, double max) extremes);

    /// <summary>
    /// AddCustomHorizontalAxisAt
    /// </summary>
    /// <param name="extremes"></param>
    /// <param name="yPosition"></param>
    void AddCustomHorizontalAxisAt(Tuple<double, double> extremes, double yPosition);

    /// <summary>
    /// SetFirstPointEqualSecondPoint
    /// </summary>
    /// <param name="lineTag"></param>
    void SetFirstPointEqualSecondPoint(int lineTag);

    /// <summary>
    /// AddPoints
    /// </summary>
    /// <param name="lineType"></param>
    /// <param name="values"></param>
    void AddPoints(int lineType, IEnumerable<(double X, double Y)> values);

    /// <summary>
    /// AddPoints
    /// </summary>
    /// <param name="lineType"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    void AddPoints(int lineType, IEnumerable<float> x, IEnumerable<float> y);

    /// <summary>
    /// AddPoints
    /// </summary>
    /// <param name="lineType"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    void AddPoints(int lineType, float[] x, float[] y);

    /// <summary>
    /// AddPoints
    /// </summary>
    /// <param name="lineType"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    void AddPoints(int lineType, int[] x, int[] y);

    /// <summary>
    /// Add prediction green zone
    /// </summary>
    /// <returns></returns>
    bool AddPredictedArea();

    /// <summary>
    /// ClearPoints of the requested line series
    /// </summary>
    /// <param name="lineType"></param>
    void ClearPoints(int lineType);

    /// <summary>
    /// SetAxisMinMax
    /// </summary>
    /// <param name="axis"></param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    void SetAxisMinMax(ChartAxis axis, double? min, double? max);

    /// <summary>
    /// SetAxisDatesMinMax
    /// </summary>
    /// <param name="axis"></param>
    /// <param name="min"></param>
    /// <param name="max"></param>
    void SetAxisDatesMinMax(int axis, DateTime min, DateTime max);

    /// <summary>
    /// GetAxisMinMax
    /// </summary>
    /// <param name="axis"></param>
    /// <returns></returns>
    (double min, double max) GetAxisMinMax(ChartAxis axis);

    /// <summary>
    /// GetBands
    /// </summary>
    /// <returns></returns>
    List<((int id, object seriesSender), double start, double end)> GetBands();

    /// <summary>
    /// SetDynamicAxis
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    void SetDynamicAxis(bool x, bool y);

    /// <summary>
    /// GetCursorValue
    /// </summary>
    /// <returns></returns>
    double GetCursorValue();

    /// <summary>
    /// SetCursorValue
    /// </summary>
    /// <param name="value"></param>
    void SetCursorValue(double value);

    /// <summary>
    /// SetCursor
    /// </summary>
    void SetCursor();

    /// <summary>
    /// SetClick
    /// </summary>
    void SetClick();

    /// <summary>
    /// SetRightClick
    /// </summary>
    void SetRightClick();

    /// <summary>
    /// SetZoomAndGetIntervalDates
    /// </summary>
    /// <param name="zoomType"></param>
    /// <param name="timeStepSeconds"></param>
    /// <returns></returns>
    (DateTime FirstDate, DateTime LastDate, double ChartIncrement)? SetZoomAndGetIntervalDates(int zoomType, int timeStepSeconds);

    /// <summary>
    /// SlideByOffset
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    (DateTime FirstDate, DateTime LastDate)? SlideByOffset(int value);

    /// <summary>
    /// ShowInfo
    /// </summary>
    /// <param name="value"></param>
    void ShowInfo(bool value);

    /// <summary>
    /// Info
    /// </summary>
    /// <param name="value"></param>
    /// <param name="text"></param>
    void Info(int value, string text);

    /// <summary>
    /// Custom Label
    /// </summary>
    /// <param name="lineType"></param>
    /// <param name="labels"></param>
    void CustomLabel(int lineType, string[] labels);

    /// <summary>
    /// UpdateAxesTicks
    /// </summary>
    /// <param name="axesIndex"></param>
    /// <param name="increment"></param>
    void UpdateAxesTicks(int axesIndex, double increment);

    /// <summary>
    /// SetBottomIncrement
    /// </summary>
    /// <param name="increment"></param>
    void SetBottomIncrement(double increment);

    /// <summary>
    /// GetImage
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <returns></returns>
    Stream GetImage(int width, int height);
  }
}
