/*
 * Renders spirometry results as chart images with the WinForms DataVisualization charting library.
 * Each public method builds a chart, fills it through one of the private builders, and returns the
 * stream from WinFormChartUtility.GetImage. The chart is disposed when that method returns. Most
 * builders fetch series by fixed names such as "Series1", "BestPre1" and "seriesPredLln", so they
 * depend on the matching WinFormChartUtility initializer having created those series. The quadrant
 * matrix chart is the exception: it creates its own chart, axes, lines and annotations. Predicted
 * and LLN values are looked up by parameter code, and 0 is used when a value is absent. A value of
 * 0 switches off the predicted envelopes and areas, because they are drawn only for positive
 * inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using JalbeRo.Enums;
using BradeRio;
using BradeRio.Extension;
using TordaTix.Extensions;

namespace RenraLio;

public static class WinFormSpiroChartUtility
{
    /// <summary>
    /// Caps how many pre and how many post curves GenerateChartStream passes on. It matches the
    /// eight BestPre and eight BestPost series in GetAllCurvesChart. Raising it would not draw more
    /// curves, because that method's loops also stop at the series array length.
    /// </summary>
    private const int ATS_2019_MAX_CURVES = 8;
    /// <summary>
    /// Draws up to ten trial flow-volume curves on the chronology chart, giving trial i the colour
    /// curvesColors[i], or blue when the colour list is shorter. Only
    /// ChartType.FVC_FlowVolumeAtsStandard is accepted. Any other type makes GetFvcChronologyChart
    /// throw ArgumentException before an image is produced.
    /// </summary>
    public static Stream GetFvcChronologyImage(
        ChartType chartType,
        List<TrialSpiro> trials,
        List<Color> curvesColors,
        ChartImageFileFormat chartImageFileFormat = ChartImageFileFormat.PNG
    )
    {
        // The using declaration disposes the chart when the method exits, so the image has to be
        // rendered inside this scope, before the return hands back the stream.
        using var chart = WinFormChartUtility.InitializeFvcChronologyChart();
        // The builder fills the chart in place and returns the same instance, so its return value
        // is discarded.
        _ = GetFvcChronologyChart(chart, chartType, trials, curvesColors);
        return WinFormChartUtility.GetImage(chart, chartImageFileFormat);
    }

    /// <summary>
    /// Draws at most three curves on the single flow-volume or volume-time chart. curvePoints1 must
    /// not be null, and curvePoints2 and curvePoints3 may be null. withPost is passed both to the
    /// initializer and to GetChart, where it changes how the second curve is styled.
    /// </summary>
    public static Stream GetImage(
        ChartType chartType,
        List<CurvePoint> curvePoints1,
        List<CurvePoint> curvePoints2,
        List<CurvePoint> curvePoints3,
        double fvcPred,
        double pefPred,
        double fev1Pred,
        double fvcLln,
        double pefLln,
        double fev1Lln,
        double fef25Pred,
        double fef50Pred,
        double fef75Pred,
        bool withPost = false,
        bool usePredictedArea = false,
        ChartImageFileFormat chartImageFileFormat = ChartImageFileFormat.PNG,
        PredictedValuesProvider provider = PredictedValuesProvider.ERS_ECCS,
        Color? color = null
    )
    {
        // The same withPost flag chooses the initializer's layout here and the second series'
        // styling inside GetChart, so both calls receive it.
        using var chart = WinFormChartUtility.InitializeChart(withPost);
        _ = GetChart(
            chart,
            chartType,
            curvePoints1,
            curvePoints2,
            curvePoints3,
            fvcPred,
            pefPred,
            fev1Pred,
            fvcLln,
            pefLln,
            fev1Lln,
            fef25Pred,
            fef50Pred,
            fef75Pred,
            withPost,
            usePredictedArea,
            provider,
            color
        );
        return WinFormChartUtility.GetImage(chart, chartImageFileFormat);
    }

    /// <summary>
    /// Multi-curve variant: each inner list is one trial's curve. Index 0 of each list is drawn as
    /// the thick "best" curve. Lists beyond the eighth are ignored by GetAllCurvesChart.
    /// </summary>
    public static Stream GetChartImage(
        ChartType chartType,
        List<List<CurvePoint>> preCurvesPoints,
        List<List<CurvePoint>> postCurvesPoints,
        double fvcPred,
        double pefPred,
        double fev1Pred,
        double fvcLln,
        double pefLln,
        double fev1Lln,
        double fef25Pred,
        double fef50Pred,
        double fef75Pred,
        bool withPost = false,
        bool usePredictedArea = false,
        ChartImageFileFormat chartImageFileFormat = ChartImageFileFormat.PNG,
        PredictedValuesProvider provider = PredictedValuesProvider.ERS_ECCS,
        Color? color = null
    )
    {
        using var chart = WinFormChartUtility.InitializeAllCurvesChart(withPost);
        _ = GetAllCurvesChart(
            chart,
            chartType,
            preCurvesPoints,
            postCurvesPoints,
            fvcPred,
            pefPred,
            fev1Pred,
            fvcLln,
            pefLln,
            fev1Lln,
            fef25Pred,
            fef50Pred,
            fef75Pred,
            withPost,
            usePredictedArea,
            provider,
            color
        );
        return WinFormChartUtility.GetImage(chart, chartImageFileFormat);
    }

    /// <summary>
    /// Builds a pre/post all-curves image straight from a session. It reads predicted and LLN
    /// values from the session's best-and-predicted list and selects the best pre and post curves
    /// of the given trial type. It then calls GetChartImage with withPost set to true and with the
    /// default provider and colour.
    /// </summary>
    public static Stream GenerateChartStream(
        TrialTypeCode trialTypeCode,
        ChartType chartType,
        SessionSpiro sessionSpiro,
        bool showOnlyBestCurve,
        bool usePredictedArea = false
    )
    {
        // Find returns null when no entry has the code; the ?. and ?? 0 then give 0. For example,
        // a session with no PEF entry gets predPef = 0, which later suppresses both the LLN/ULN
        // envelope and the predicted area in flow-volume charts.
        var predFvc =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FVC
                )
                ?.PredictedValue
            ?? 0;
        var predPef =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.PEF
                )
                ?.PredictedValue
            ?? 0;
        var predFev1 =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FEV1
                )
                ?.PredictedValue
            ?? 0;
        var predFef25 =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FEF25
                )
                ?.PredictedValue
            ?? 0;
        var predFef75 =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FEF75
                )
                ?.PredictedValue
            ?? 0;
        var predFef50 =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FEF50
                )
                ?.PredictedValue
            ?? 0;
        // LLN values come from the same FVC, PEF and FEV1 entries as the predictions, through
        // their LlnValue instead of PredictedValue.
        var llnFvc =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FVC
                )
                ?.LlnValue
            ?? 0;
        var llnPef =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.PEF
                )
                ?.LlnValue
            ?? 0;
        var llnFev1 =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FEV1
                )
                ?.LlnValue
            ?? 0;

        // Enabled, undeleted trials of the requested type are filtered to Pre and sorted by
        // ascending BestOrder, so the first element is the best curve. They are cut to 1 or 8
        // trials and reduced to their curve lists. Take runs before the null filter. With
        // showOnlyBestCurve, a best trial that has no curve points therefore produces an empty
        // list rather than falling back to the next trial.
        var preCurvesPoints = sessionSpiro
            .GetEnabledAndUndeletedTrials(trialTypeCode)
            .ConvertAll(t => t)
            .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre)
            .OrderBy(t => t.BestOrder)
            .Take(showOnlyBestCurve ? 1 : ATS_2019_MAX_CURVES)
            .Select(t => t.CurvePoints)
            .Where(cp => cp != null)
            .ToList();
        // Same pipeline as the pre curves, keeping only Post trials. The result may be empty, and
        // the post loops in GetAllCurvesChart then draw nothing.
        List<List<CurvePoint>> postCurvesPoints = sessionSpiro
            .GetEnabledAndUndeletedTrials(trialTypeCode)
            .ConvertAll(t => t)
            .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post)
            .OrderBy(t => t.BestOrder)
            .Take(showOnlyBestCurve ? 1 : ATS_2019_MAX_CURVES)
            .Select(t => t.CurvePoints)
            .Where(cp => cp != null)
            .ToList();

        // withPost is passed as true whether or not any post curves were found. Provider and
        // colour are left at their defaults, ERS_ECCS and the builder's green/aquamarine.
        return GetChartImage(
            chartType,
            preCurvesPoints,
            postCurvesPoints,
            predFvc,
            predPef,
            predFev1,
            llnFvc,
            llnPef,
            llnFev1,
            predFef25,
            predFef50,
            predFef75,
            true,
            usePredictedArea
        );
    }

    /// <summary>
    /// The initializer receives the session as well, then GetBroncoChallengeChart adds the
    /// dose-response points and sets the axes. The output is always PNG.
    /// </summary>
    public static Stream GetBronchoChallengeChartImage(SessionSpiro sessionSpiro)
    {
        using var bronchoChallengeChart = WinFormChartUtility.InitializeBronchoChallengeChart(
            sessionSpiro
        );

        _ = GetBroncoChallengeChart(bronchoChallengeChart, sessionSpiro);
        return WinFormChartUtility.GetImage(bronchoChallengeChart, ChartImageFileFormat.PNG);
    }

    /// <summary>
    /// Plots VC as a percentage of predicted (x) against FEV1/FVC (y) on a fixed 0–100 by 0–100
    /// grid with four labelled zones. The pre and post values that exist decide the outcome. If
    /// only FVC-type data or only VC data exists, it returns an image carrying a message instead of
    /// points. Otherwise it plots a pre point and, in some cases, a post point.
    /// </summary>
    public static Stream GetQuadrantMatrixChartImage(SessionSpiro sessionSpiro)
    {
        using var chart = new Chart
        {
            BackColor = Color.White,
            Height = 600,
            Width = 800,
        };

        // Both start as empty series, so the final postLine.Points.Count check is valid even when
        // no branch creates a post series. preLine is always replaced before use.
        var preLine = new Series();
        var postLine = new Series();

        chart.Legends.Add(
            new Legend("MainLegend")
            {
                Docking = Docking.Top,
                Alignment = StringAlignment.Far,
                LegendStyle = LegendStyle.Row,
                Font = new Font("Arial", 16, FontStyle.Bold),
                BorderColor = Color.Black,
            }
        );

        // Alpha 25 gives the plot area a faint grey tint over the white chart background.
        var chartArea = new ChartArea("MainArea")
        {
            BackColor = Color.FromArgb(25, Color.Gray),
        };

        // X runs 0–100 in steps of 20 and Y 0–100 in steps of 10. AddPrePoint and AddPostPoint cap
        // both coordinates at 100, so plotted points stay inside these ranges.
        ConfigureAxis(
            chartArea.AxisX,
            0,
            100,
            20,
            JalbeRo.Properties.strings.QuadrantMatrixAxisXTitle
        );
        ConfigureAxis(
            chartArea.AxisY,
            0,
            100,
            10,
            JalbeRo.Properties.strings.QuadrantMatrixAxisYTitle
        );

        chart.ChartAreas.Add(chartArea);

        // Líneas de cuadrantes
        AddLine(chart, chartArea, "v80", 80, 0, 80, 100);
        // With the x = 80 line, these lines split the area into left and right of 80 % VC and
        // below and above 70 FEV1/FVC. The lines at 100 close the grid on the right and at the
        // top.
        AddLine(chart, chartArea, "v100", 100, 0, 100, 100);
        AddLine(chart, chartArea, "h70", 0, 70, 100, 70);
        AddLine(chart, chartArea, "h100", 0, 100, 100, 100);

        // Zonas prestablecidas
        AddZoneText(
            chart,
            chartArea,
            JalbeRo.Properties.strings.QuadrantMatrixNormalZoneTitle,
            90,
            85
        );
        // The four labels sit at the centres of the zones: (90, 85) high VC and high ratio, (90,
        // 35) high VC and low ratio, (40, 85) low VC and high ratio, and (40, 35) both low. The
        // first label is placed the same way at (90, 85).
        AddZoneText(
            chart,
            chartArea,
            JalbeRo.Properties.strings.QuadrantMatrixObstructiveZoneTitle,
            90,
            35
        );
        AddZoneText(
            chart,
            chartArea,
            JalbeRo.Properties.strings.QuadrantMatrixRestrictiveZoneTitle,
            40,
            85
        );
        AddZoneText(
            chart,
            chartArea,
            JalbeRo.Properties.strings.QuadrantMatrixMixedZoneTitle,
            40,
            35
        );
        // fef25Pre holds the measured value of the FVC entry. It is only compared with 0 to decide
        // whether pre FVC data exists and never enters the coordinates.
        var fef25Pre =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FVC
                )
                ?.MeasuredValue ?? 0;
        var vcPre =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.VC
                )
                ?.MeasuredValue ?? 0;

        // The predicted VC is needed because the x coordinate divides measured VC by it.
        var vcPred =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.VC)
                ?.PredictedValue ?? 0;

        // The measured FEV1/FVC value is used directly as the y coordinate in percent; AddPrePoint
        // caps it at 100.
        var fev1PrePercent =
            sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p =>
                    p.Code == ParameterCode.FEV1FVC
                )
                ?.MeasuredValue ?? 0;

        // BestPostValues may be null, and the ?. before Find turns that into 0 for every post
        // value, so all post flags end up false.
        var fef25Post =
            sessionSpiro.SpirometryDetails.BestPostValues?.Find(p =>
                p.Code == ParameterCode.FVC
            )?.MeasuredValue ?? 0;
        var vcPost =
            sessionSpiro.SpirometryDetails.BestPostValues?.Find(p => p.Code == ParameterCode.VC)?.MeasuredValue
            ?? 0;

        var vcPredPost =
            sessionSpiro.SpirometryDetails.BestPostValues?.Find(p => p.Code == ParameterCode.VC)?.PredictedValue
            ?? 0;

        var fev1PostPercent =
            sessionSpiro.SpirometryDetails.BestPostValues?.Find(p =>
                p.Code == ParameterCode.FEV1FVC
            )?.MeasuredValue ?? 0;

        // Zero means "no data". A VC pair counts only when both measured and predicted are
        // non-zero, which also keeps the later division by vcPred away from zero.
        var existsFvcPre = fef25Pre != 0;
        var existsFvcPost = fef25Post != 0;
        var existsTrialsVcPre = vcPre != 0 && vcPred != 0;
        var existsTrialsVcPost = vcPost != 0 && vcPredPost != 0;

        // FVC data is present on at least one side but no VC data exists on either. The image
        // shows only a red message that mentions SVC, and no points are drawn.
        if (
            (existsFvcPre || existsFvcPost)
            && !existsTrialsVcPre
            && !existsTrialsVcPost
        )
        {
            AddCenteredMessage(
                chart,
                chartArea,
                "データを表示するにはSVC検査を実施してください"
            );
            return WinFormChartUtility.GetImage(chart, ChartImageFileFormat.PNG);
        }

        // The reverse case: VC data is present but no FVC data exists on either side. The message
        // mentions FVC instead.
        if (
            (existsTrialsVcPre || existsTrialsVcPost)
            && !existsFvcPre
            && !existsFvcPost
        )
        {
            AddCenteredMessage(
                chart,
                chartArea,
                "データを表示するにはFVC検査を実施してください"
            );
            return WinFormChartUtility.GetImage(chart, ChartImageFileFormat.PNG);
        }

        // The pre series is created before the branches so that it is always added to the chart,
        // even when no branch below adds a point to it.
        preLine = CreatePointSeries(
            chartArea,
            "BestPrePoint",
            "PRE",
            Color.DeepSkyBlue
        );

        // Every branch requires both pre FVC and pre VC data. Any other mix, for example post data
        // only, leaves both series empty, and the image shows only the grid and zone labels.
        if (existsFvcPre && existsTrialsVcPre && !existsFvcPost && !existsTrialsVcPost)
        {
            AddPrePoint(preLine, vcPre, vcPred, fev1PrePercent);
        }
        else if (
            existsFvcPre && existsTrialsVcPre && existsFvcPost && !existsTrialsVcPost
        )
        {
            postLine = CreatePointSeries(
                chartArea,
                "BestPostPoint",
                "POST (based on PRE SVC)",
                Color.Violet
            );

            AddPrePoint(preLine, vcPre, vcPred, fev1PrePercent);
            // Post FVC exists without post VC, so the post point reuses the pre VC percentage as x
            // and takes the post FEV1/FVC as y. The legend text says so.
            AddPostPoint(postLine, vcPre, vcPred, fev1PostPercent);
        }
        else if (
            existsFvcPre && existsTrialsVcPre && existsTrialsVcPost && !existsFvcPost
        )
        {
            postLine = CreatePointSeries(
                chartArea,
                "BestPostPoint",
                "POST (based on PRE FEV1/FVC)",
                Color.Violet
            );

            AddPrePoint(preLine, vcPre, vcPred, fev1PrePercent);
            // Post VC exists without post FVC, so x comes from the post VC pair and y reuses the
            // pre FEV1/FVC.
            AddPostPoint(postLine, vcPost, vcPredPost, fev1PrePercent);
        }
        else if (
            existsFvcPre && existsTrialsVcPre && existsFvcPost && existsTrialsVcPost
        )
        {
            postLine = CreatePointSeries(
                chartArea,
                "BestPostPoint",
                "POST",
                Color.Violet
            );

            AddPrePoint(preLine, vcPre, vcPred, fev1PrePercent);
            // Both post values exist, so the post point uses only post data.
            AddPostPoint(postLine, vcPost, vcPredPost, fev1PostPercent);
        }
        chart.Series.Add(preLine);
        // The post series is added only when it received a point. AddPostPoint silently skips when
        // any input is 0, for example a post FEV1/FVC of 0.
        if (postLine.Points.Count > 0)
            chart.Series.Add(postLine);

        return WinFormChartUtility.GetImage(chart, ChartImageFileFormat.PNG);
    }

    /// <summary>
    /// Adds nothing when any input is 0, which avoids dividing by a zero prediction and plotting
    /// empty data. x = measured / predicted × 100, capped at 100. For example, 3.6 / 4.0 gives 90,
    /// while 4.4 / 4.0 gives 110, which is capped to 100. y is FEV1/FVC capped at 100, so 72 stays
    /// 72.
    /// </summary>
    private static void AddPrePoint(
        Series s,
        double vcMeasured,
        double vcPred,
        double fev1Fvc
    )
    {
        if (vcMeasured == 0 || vcPred == 0 || fev1Fvc == 0)
            return;

        var vcPercent = Math.Min((vcMeasured / vcPred) * 100, 100);
        var fev1Value = Math.Min(fev1Fvc, 100);
        s.Points.AddXY(vcPercent, fev1Value);
    }

    /// <summary>
    /// Same rules and caps as AddPrePoint. The caller decides whether the VC pair and the ratio
    /// come from pre or post values.
    /// </summary>
    private static void AddPostPoint(
        Series s,
        double vcMeasured,
        double vcPred,
        double fev1Fvc
    )
    {
        if (vcMeasured == 0 || vcPred == 0 || fev1Fvc == 0)
            return;

        var vcPercent = Math.Min((vcMeasured / vcPred) * 100, 100);
        var fev1Value = Math.Min(fev1Fvc, 100);
        s.Points.AddXY(vcPercent, fev1Value);
    }

    /// <summary>
    /// Because AxisX and AxisY are set, AnchorX 5 and AnchorY 50 are axis values. On the quadrant
    /// chart's 0–100 axes this places the text near the left edge at half height, clipped to the
    /// named area. The message is drawn in red 20-point bold.
    /// </summary>
    static void AddCenteredMessage(
        Chart c,
        ChartArea area,
        string message
    )
    {
        var annotation = new TextAnnotation
        {
            Text = message,
            Font = new Font("Meiryo", 20, FontStyle.Bold),
            ForeColor = Color.Red,
            Alignment = ContentAlignment.MiddleCenter,

            // ➤ ANCHOR = el punto fijo del mensaje
            AnchorX = 5,

            // ➤ ANCHOR EN EL EJE Y = mitad del área ploteable
            AnchorY = 50,

            // ➤ ALIGNMENT = que el texto esté centrado verticalmente en ese anchor
            AnchorAlignment = ContentAlignment.MiddleCenter,

            X = 5,
            Y = 50,

            // ➤ IMPORTANTÍSIMO: lo fija a tu ChartArea real
            AxisX = area.AxisX,
            AxisY = area.AxisY,
            ClipToChartArea = area.Name,
        };

        c.Annotations.Add(annotation);
    }

    /// <summary>
    /// Builds the single-chart view from a session using its primary predicted-values provider.
    /// With post trials, curve 1 is the best pre curve, curve 2 is the best post FVC curve (drawn
    /// thick aquamarine) and curve 3 is the second post FVC curve. Without post trials, the three
    /// best pre curves are used. If postTrials is non-empty but has no FVC trial, First throws
    /// InvalidOperationException.
    /// </summary>
    internal static Chart GetChart(
        Chart chart,
        ChartType chartType,
        SessionSpiro sessionSpiro,
        List<TrialSpiro> postTrials,
        bool usePredictedArea
    )
    {
        var predFvc = sessionSpiro
            .SpirometryDetails.BestAndPredictedValues.Find(p =>
                p.Code == ParameterCode.FVC
            )
            ?.PredictedValue ?? 0;
        var predPef = sessionSpiro
            .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.PEF)
            ?.PredictedValue ?? 0;
        var predFev1 = sessionSpiro
            .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1)
            ?.PredictedValue ?? 0;
        var predFef25 =
            sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p =>
                p.Code == ParameterCode.FEF25
            )?.PredictedValue ?? 0;
        var predFef75 =
            sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p =>
                p.Code == ParameterCode.FEF75
            )?.PredictedValue ?? 0;
        var predFef50 =
            sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p =>
                p.Code == ParameterCode.FEF50
            )?.PredictedValue ?? 0;
        var llnFvc = sessionSpiro
            .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC)
            ?.LlnValue ?? 0;
        var llnPef = sessionSpiro
            .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.PEF)
            ?.LlnValue ?? 0;
        var llnFev1 = sessionSpiro
            .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1)
            ?.LlnValue ?? 0;
        var provider = sessionSpiro.SpirometryDetails.PrimaryPredictedProvider;
        if (postTrials.Count > 0)
        {
            var orderedTrials = postTrials
                .FindAll(t => t.TrialType == TrialTypeCode.FVC)
                .OrderBy(t => t.BestOrder);
            // ElementAtOrDefault(1) yields null when there is only one post FVC trial, so the
            // third curve is then omitted.
            var curvePoints1 = orderedTrials.First().CurvePoints;
            var curvePoints2 = orderedTrials.ElementAtOrDefault(1)?.CurvePoints;

            return GetChart(
                chart,
                chartType,
                GetPreTrialCurvePoint(chartType, sessionSpiro, 0),
                curvePoints1,
                curvePoints2,
                predFvc,
                predPef,
                predFev1,
                llnFvc,
                llnPef,
                llnFev1,
                predFef25,
                predFef50,
                predFef75,
                true,
                usePredictedArea,
                provider
            );
        }

        // GetPreTrialCurvePoint returns null for a missing index, so sessions with fewer than
        // three pre trials leave the later curves out. A null first curve is not allowed by the
        // private GetChart.
        return GetChart(
            chart,
            chartType,
            GetPreTrialCurvePoint(chartType, sessionSpiro, 0),
            GetPreTrialCurvePoint(chartType, sessionSpiro, 1),
            GetPreTrialCurvePoint(chartType, sessionSpiro, 2),
            predFvc,
            predPef,
            predFev1,
            llnFvc,
            llnPef,
            llnFev1,
            predFef25,
            predFef50,
            predFef75,
            false,
            usePredictedArea,
            provider
        );
    }

    /// <summary>
    /// Fills the chart for one of three layouts. curvePoints1 must be non-null. The concatenation
    /// needs curvePoints2 to be non-null whenever curvePoints3 is non-null, otherwise Concat throws
    /// ArgumentNullException. Curve points are cast to CurvePointSpiro when plotted, so other
    /// CurvePoint subtypes cause InvalidCastException.
    /// </summary>
    private static Chart GetChart(
        Chart chart1,
        ChartType chartType,
        List<CurvePoint> curvePoints1,
        List<CurvePoint> curvePoints2,
        List<CurvePoint> curvePoints3,
        double fvcPred,
        double pefPred,
        double fev1Pred,
        double fvcLln,
        double pefLln,
        double fev1Lln,
        double fef25Pred,
        double fef50Pred,
        double fef75Pred,
        bool withPost,
        bool usePredictedArea,
        PredictedValuesProvider provider,
        Color? color = null
    )
    {
        var curvePoints =
            curvePoints3 != null
                ? curvePoints1.Concat(curvePoints2).Concat(curvePoints3).ToList()
            : curvePoints2 != null ? curvePoints1.Concat(curvePoints2).ToList()
            : curvePoints1.ToList();
        var maxFlow = curvePoints.TransformCurveToCurveSpiro().MaxBy(p => p.Flow_Ls)
            .Flow_Ls;
        maxFlow = Math.Round(maxFlow) + 1;
        if (maxFlow < ValneviaChartConstants.MinFlowMax)
        {
            maxFlow = ValneviaChartConstants.MinFlowMax;
        }
        var pefy = (2 * pefPred) - pefLln;
        if (maxFlow < pefy)
        {
            maxFlow = pefy;
        }
        // Each series is fetched by name and must already exist from the initializer. A name the
        // chart does not contain makes the lookup fail instead of returning null.
        var ca1 = chart1.ChartAreas[0];
        var series1 = chart1.Series["Series1"];
        var series2 = chart1.Series["Series2"];
        var series3 = chart1.Series["Series3"];
        var seriesPredLln = chart1.Series["seriesPredLln"];
        var seriesPredUln = chart1.Series["seriesPredUln"];
        var seriesPredArea = chart1.Series["seriesPredAreaName"];

        // Flow-volume, volume-time and calibration layouts each configure the axes and add points.
        // Any other chart type returns the chart untouched.
        switch (chartType)
        {
            case ChartType.FVC_FlowVolume:
            case ChartType.FVC_Broncho_Challenge_FlowVolume:
                // The first curve is drawn thick, in the caller's colour or green. The second
                // curve is thin blue when it is another pre trial and thick aquamarine when
                // withPost marks it as the post curve.
                series1.BorderWidth = 3;
                series1.Color = color ?? Color.Green;
                if (!withPost)
                {
                    series2.BorderWidth = 1;
                    series2.Color = Color.Blue;
                }
                else
                {
                    series2.BorderWidth = 3;
                    series2.Color = Color.Aquamarine;
                }

                series3.BorderWidth = 1;
                series3.Color = Color.Purple;

                ConfigureFvcFlowVolumeChartType(chartType, chart1, ca1);

                // The LLN outline runs from the origin up to the LLN PEF, then down through
                // quarter volumes to the LLN FVC. For fvcLln 4 and pefLln 8 the points are (0,0),
                // (0.48,8), (1,6), (2,4), (3,2) and (4,0). The peak's x is 6 % of the PEF value.
                if (fvcPred > 0 && pefPred > 0 && fvcLln > 0 && pefLln > 0)
                {
                    seriesPredLln.Points.AddXY(0, 0);
                    seriesPredLln.Points.AddXY((pefLln * 0.12) / 2.0, pefLln);
                    seriesPredLln.Points.AddXY(fvcLln / 4.0, (pefLln * 3) / 4.0);
                    seriesPredLln.Points.AddXY(fvcLln / 2.0, pefLln / 2.0);
                    seriesPredLln.Points.AddXY((fvcLln * 3) / 4.0, pefLln / 4.0);
                    seriesPredLln.Points.AddXY(fvcLln, 0);

                    // The upper limit mirrors the LLN around the prediction as 2 × pred − lln. For
                    // pefPred 10 with pefLln 8 and fvcPred 5 with fvcLln 4, that gives a peak of
                    // 12 at x = 0.72 and an end at (6, 0).
                    seriesPredUln.Points.AddXY(0, 0);
                    seriesPredUln.Points.AddXY(
                        ((2 * pefPred) - pefLln) * 0.12 / 2.0,
                        (2 * pefPred) - pefLln
                    );
                    seriesPredUln.Points.AddXY(
                        ((2 * fvcPred) - fvcLln) / 4.0,
                        ((2 * pefPred) - pefLln) * 3 / 4.0
                    );
                    seriesPredUln.Points.AddXY(
                        ((2 * fvcPred) - fvcLln) / 2.0,
                        ((2 * pefPred) - pefLln) / 2.0
                    );
                    seriesPredUln.Points.AddXY(
                        ((2 * fvcPred) - fvcLln) * 3 / 4.0,
                        ((2 * pefPred) - pefLln) / 4.0
                    );
                    seriesPredUln.Points.AddXY((2 * fvcPred) - fvcLln, 0);
                }

                // The predicted area needs the caller's flag and positive FVC and PEF predictions.
                // It then also needs either all three FEF predictions to be positive or an ERS or
                // GLI provider standard, in which case the FEF values are not used.
                if ((fvcPred > 0 && pefPred > 0) && usePredictedArea)
                {
                    var providerStandard = provider.GetPredictedProviderStandard();

                    if (
                        (fef25Pred > 0 && fef50Pred > 0 && fef75Pred > 0)
                        || providerStandard == PredictedProviderStandard.ERS_Standard
                        || providerStandard == PredictedProviderStandard.GLI_Standard
                    )
                    {
                        // The area peaks at 6 % of predicted PEF along the volume axis. After the
                        // peak it follows quarter steps of predicted FVC down to (fvcPred, 0).
                        var pefLinePoint = pefPred * 0.06;
                        if (pefLinePoint < 0)
                            pefLinePoint = 0;

                        double[] xPoints =
                        {
                            pefLinePoint,
                            fvcPred / 4.0,
                            fvcPred / 2.0,
                            (fvcPred * 3) / 4.0,
                            fvcPred,
                        };
                        double[] yPoints =
                        {
                            pefPred,
                            fef25Pred,
                            fef50Pred,
                            fef75Pred,
                            0,
                        };

                        if (
                            providerStandard == PredictedProviderStandard.ERS_Standard
                            || providerStandard == PredictedProviderStandard.GLI_Standard
                        )
                        {
                            // For ERS and GLI the mid points become 3/4, 1/2 and 1/4 of predicted
                            // PEF, even when FEF predictions exist. With pefPred 8 they are 6, 4
                            // and 2, which forms a straight descent.
                            yPoints[1] = (pefPred * 3) / 4.0;
                            yPoints[2] = pefPred / 2.0;
                            yPoints[3] = pefPred / 4.0;
                        }

                        // The polygon starts at the origin, so six points are added in total.
                        seriesPredArea.Points.AddXY(0, 0);

                        for (var i = 0; i < xPoints.Length; i++)
                        {
                            seriesPredArea.Points.AddXY(xPoints[i], yPoints[i]);
                        }
                    }
                }

                // Volume goes on x and flow on y. The foreach cast requires every point to be a
                // CurvePointSpiro.
                foreach (CurvePointSpiro cp in curvePoints1)
                {
                    series1.Points.AddXY(cp.Volume_L, cp.Flow_Ls);
                }

                // The optional second and third curves are plotted the same way as the first when
                // they are present.
                if (curvePoints2 != null)
                {
                    foreach (CurvePointSpiro cp in curvePoints2)
                    {
                        var bigDecimal = cp.Volume_L;
                        if (chartType == ChartType.FVC_FlowVolumeStaggered)
                            bigDecimal += 0.5;

                        series2.Points.AddXY(bigDecimal, cp.Flow_Ls);
                    }
                }

                if (curvePoints3 != null)
                {
                    foreach (CurvePointSpiro cp in curvePoints3)
                    {
                        var bigDecimal = cp.Volume_L;
                        if (chartType == ChartType.FVC_FlowVolumeStaggered)
                            bigDecimal += 1;

                        series3.Points.AddXY(bigDecimal, cp.Flow_Ls);
                    }
                }

                return chart1;

            case ChartType.FVC_VolumeTime:
            case ChartType.FVC_VolumeTimeStaggered:
            case ChartType.MVV_VolumeTime:
            case ChartType.VC_VolumeTime:

                // Volume-time layout: 930×320 pixels, time 0–12 s (0–60 s for VC) and volume −7 to
                // 7 L.
                series1.BorderWidth = 3;
                series1.Color = Color.Green;

                if (!withPost)
                {
                    series2.BorderWidth = 1;
                    series2.Color = Color.Blue;
                }
                else
                {
                    series2.BorderWidth = 3;
                    series2.Color = Color.Aquamarine;
                }

                series3.BorderWidth = 1;
                series3.Color = Color.Purple;

                chart1.Width = 930;
                chart1.Height = 320;

                ca1.AxisX.Minimum = 0;
                ca1.AxisX.Maximum = chartType == ChartType.VC_VolumeTime ? 60 : 12;
                ca1.AxisX.Interval = 2;
                ca1.AxisX.LineColor = Color.Gray;
                ca1.AxisX.MajorGrid.LineColor = Color.Gray;
                ca1.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                ca1.AxisX.Title = JalbeRo.Properties.strings.Time + " (s)";
                ca1.AxisX.LabelStyle.ForeColor = Color.Gray;
                ca1.AxisX.TitleForeColor = Color.Gray;
                ca1.AxisX.MajorTickMark.LineColor = Color.Gray;

                ca1.AxisY.Minimum = -7;
                ca1.AxisY.Maximum = 7;
                // The volume axis steps by 1 L only for FVC_VolumeTime. The staggered, MVV and VC
                // types use 2 L.
                ca1.AxisY.Interval = chartType == ChartType.FVC_VolumeTime ? 1 : 2;
                ca1.AxisY.LineColor = Color.Gray;
                ca1.AxisY.MajorGrid.LineColor = Color.Gray;
                ca1.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                ca1.AxisY.Title = JalbeRo.Properties.strings.Volume + " (L)";
                ca1.AxisY.LabelStyle.ForeColor = Color.Gray;
                ca1.AxisY.TitleForeColor = Color.Gray;
                ca1.AxisY.MajorTickMark.LineColor = Color.Gray;

                // Time is measured from each curve's own first sample. A point 250 ms after the
                // first is plotted at 0.25 s. An empty list adds nothing, because index 0 is read
                // only inside the loop.
                for (var i = 0; i < curvePoints1.Count; i++)
                {
                    var timeSpanSeconds =
                        (curvePoints1[i].TimeStamp - curvePoints1[0].TimeStamp).TotalMilliseconds / 1000.0;

                    series1.Points.AddXY(timeSpanSeconds, ((CurvePointSpiro)curvePoints1[i]).Volume_L);
                }

                if (curvePoints2 != null)
                {
                    for (var i = 0; i < curvePoints2.Count; i++)
                    {
                        var timeSpanSeconds =
                            (curvePoints2[i].TimeStamp - curvePoints2[0].TimeStamp).TotalMilliseconds / 1000.0;
                        // In the staggered view, curves 2 and 3 are shifted right by 0.5 s and 1 s
                        // so that overlapping traces can be told apart.
                        if (chartType == ChartType.FVC_VolumeTimeStaggered)
                            timeSpanSeconds += 0.5;

                        series2.Points.AddXY(timeSpanSeconds, ((CurvePointSpiro)curvePoints2[i]).Volume_L);
                    }
                }

                if (curvePoints3 != null)
                {
                    for (var i = 0; i < curvePoints3.Count; i++)
                    {
                        var timeSpanSeconds =
                            (curvePoints3[i].TimeStamp - curvePoints3[0].TimeStamp).TotalMilliseconds / 1000.0;
                        if (chartType == ChartType.FVC_VolumeTimeStaggered)
                            timeSpanSeconds += 1;

                        series3.Points.AddXY(timeSpanSeconds, ((CurvePointSpiro)curvePoints3[i]).Volume_L);
                    }
                }

                return chart1;
            // Calibration layout: one blue curve whose x range is exactly the data's minimum to
            // maximum volume. Min and Max throw InvalidOperationException on an empty list.
            case ChartType.Calibration_FlowVolume:

                series1.BorderWidth = 2;
                series1.Color = Color.Blue;

                chart1.Height = 560;
                chart1.Width = 640;
                var min = curvePoints1.Min(cp => ((CurvePointSpiro)cp).Volume_L);
                var max = curvePoints1.Max(cp => ((CurvePointSpiro)cp).Volume_L);
                double interval = 0.5;
                // The offset makes grid lines and labels fall on multiples of 0.5 even though the
                // axis starts at the raw minimum. With min 1.2, ceil(2.4) × 0.5 = 1.5, so the
                // offset is 0.3 and the first label is 1.5. With min −0.3, the start is 0 and the
                // offset is 0.3.
                var startNormalized = Math.Ceiling(min / interval) * interval;

                ca1.AxisX.Minimum = min;
                ca1.AxisX.Maximum = max;
                ca1.AxisX.Interval = interval;
                ca1.AxisX.LabelStyle.IntervalOffset = startNormalized - min;
                ca1.AxisX.MajorTickMark.IntervalOffset = startNormalized - min;
                ca1.AxisX.MajorGrid.IntervalOffset = startNormalized - min;
                ca1.AxisX.LineColor = Color.Gray;
                ca1.AxisX.MajorGrid.LineColor = Color.Gray;
                ca1.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                ca1.AxisX.Title = JalbeRo.Properties.strings.Volume + " (L)";
                ca1.AxisX.LabelStyle.ForeColor = Color.Gray;
                ca1.AxisX.TitleForeColor = Color.Gray;
                ca1.AxisX.MajorTickMark.LineColor = Color.Gray;

                ca1.AxisY.Maximum = 16;
                ca1.AxisY.Minimum = -16;
                ca1.AxisY.Interval = 2;
                ca1.AxisY.LineColor = Color.Gray;
                ca1.AxisY.MajorGrid.LineColor = Color.Gray;
                ca1.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                ca1.AxisY.Title = JalbeRo.Properties.strings.Flow + " (L/s)";
                ca1.AxisY.LabelStyle.ForeColor = Color.Gray;
                ca1.AxisY.TitleForeColor = Color.Gray;
                ca1.AxisY.MajorTickMark.LineColor = Color.Gray;

                // The bands cover ±0.8, 2–4 on each side and 5–16 on each side. The gaps at 0.8–2
                // and 4–5 show the WhiteSmoke background.
                ca1.BackColor = Color.WhiteSmoke;
                AddYBand(ca1, 0.0, 0.8, Color.LimeGreen);
                AddYBand(ca1, -0.8, 0.0, Color.LimeGreen);

                AddYBand(ca1, -4.0, -2.0, Color.GreenYellow);
                AddYBand(ca1, 2.0, 4.0, Color.GreenYellow);

                AddYBand(ca1, -16.0, -5.0, Color.LightGreen);
                AddYBand(ca1, 5.0, 16.0, Color.LightGreen);

                foreach (CurvePointSpiro cp in curvePoints1)
                {
                    series1.Points.AddXY(cp.Volume_L, cp.Flow_Ls);
                }

                return chart1;

            default:
                return chart1;
        }
    }

    /// <summary>
    /// Series1 through Series10 must all exist on the chart. All ten are styled even when fewer
    /// trials are given. Trials beyond the tenth are ignored, and each plotted trial needs non-null
    /// CurvePointSpiro points.
    /// </summary>
    private static Chart GetFvcChronologyChart(
        Chart chart1,
        ChartType chartType,
        List<TrialSpiro> trials,
        List<Color> curvesColors
    )
    {
        var ca1 = chart1.ChartAreas[0];

        var seriesList = new List<Series>();
        seriesList.Add(chart1.Series["Series1"]);
        seriesList.Add(chart1.Series["Series2"]);
        seriesList.Add(chart1.Series["Series3"]);
        seriesList.Add(chart1.Series["Series4"]);
        seriesList.Add(chart1.Series["Series5"]);
        seriesList.Add(chart1.Series["Series6"]);
        seriesList.Add(chart1.Series["Series7"]);
        seriesList.Add(chart1.Series["Series8"]);
        seriesList.Add(chart1.Series["Series9"]);
        seriesList.Add(chart1.Series["Series10"]);

        switch (chartType)
        {
            case ChartType.FVC_FlowVolumeAtsStandard:
                for (var i = 0; i < seriesList.Count; i++)
                {
                    seriesList[i].BorderWidth = 2;
                    seriesList[i].Color =
                        i < curvesColors.Count ? curvesColors[i] : Color.Blue;
                }

                ConfigureFvcFlowVolumeChartType(chartType, chart1, ca1);
                for (var i = 0; i < trials.Count && i < 10; i++)
                {
                    var series = seriesList[i];
                    var trial = trials[i];

                    foreach (CurvePointSpiro cp in trial.CurvePoints)
                        series.Points.AddXY(cp.Volume_L, cp.Flow_Ls);
                }

                return chart1;

            default:
                throw new ArgumentException("Wrong ChartType!");
        }
    }

    /// <summary>
    /// Draws up to eight pre and eight post curves on the BestPre/BestPost series, with the same
    /// predicted overlays as GetChart. Flow-volume types finish with the ATS 2019 axis settings.
    /// Volume-time types add zero lines themselves. Any other type throws ArgumentException.
    /// </summary>
    private static Chart GetAllCurvesChart(
        Chart chart1,
        ChartType chartType,
        List<List<CurvePoint>> preCurvesPoints,
        List<List<CurvePoint>> postCurvesPoints,
        double fvcPred,
        double pefPred,
        double fev1Pred,
        double fvcLln,
        double pefLln,
        double fev1Lln,
        double fef25Pred,
        double fef50Pred,
        double fef75Pred,
        bool withPost,
        bool usePredictedArea,
        PredictedValuesProvider provider,
        Color? color = null
    )
    {
        var ca1 = chart1.ChartAreas[0];

        var seriesPredLln = chart1.Series["seriesPredLln"];
        var seriesPredUln = chart1.Series["seriesPredUln"];
        var seriesPredArea = chart1.Series["seriesPredAreaName"];

        // Line width per curve index: the first (best) curve is 3 pixels wide and the rest are 1.
        var bigDecimalArray = new int[]
        {
            3,
            1,
            1,
            1,
            1,
            1,
            1,
            1,
        };
        // Per-index shift used only by the staggered types: 0.5 litres per step in flow-volume and
        // 0.5 seconds per step in volume-time. Index 0 is never shifted.
        double[] offsetArray = new double[]
        {
            0.0,
            0.5,
            1.0,
            1.5,
            2.0,
            2.5,
            3.0,
            3.5,
        };

        // The caller's colour replaces only the first pre colour; the rest of the palette is
        // fixed. PostColors below treats its first entry the same way.
        var PreColors = new Color[]
        {
            color ?? Color.Green,
            Color.Blue,
            Color.Purple,
            Color.Red,
            Color.Orange,
            Color.Yellow,
            Color.Cyan,
            Color.Magenta,
        };
        var seriesArrayPre = new[]
        {
            chart1.Series["BestPre1"],
            chart1.Series["BestPre2"],
            chart1.Series["BestPre3"],
            chart1.Series["BestPre4"],
            chart1.Series["BestPre5"],
            chart1.Series["BestPre6"],
            chart1.Series["BestPre7"],
            chart1.Series["BestPre8"],
        };
        var PostColors = new Color[]
        {
            color ?? Color.Aquamarine,
            Color.DarkRed,
            Color.DarkSeaGreen,
            Color.MediumVioletRed,
            Color.SlateBlue,
            Color.Gold,
            Color.Teal,
            Color.HotPink,
        };
        var seriesArrayPost = new[]
        {
            chart1.Series["BestPost1"],
            chart1.Series["BestPost2"],
            chart1.Series["BestPost3"],
            chart1.Series["BestPost4"],
            chart1.Series["BestPost5"],
            chart1.Series["BestPost6"],
            chart1.Series["BestPost7"],
            chart1.Series["BestPost8"],
        };
        switch (chartType)
        {
            case ChartType.FVC_FlowVolume:
            case ChartType.FVC_Broncho_Challenge_FlowVolume:
            case ChartType.FVC_FlowVolumeStaggered:
            case ChartType.FVC_FlowVolumeAtsStandard:
                // Both the input count and the series array length bound the loop, so a ninth
                // curve is dropped.
                for (var i = 0; i < preCurvesPoints.Count && i < seriesArrayPre.Length; i++)
                {
                    var series = seriesArrayPre[i];
                    series.Color = PreColors[i];
                    series.BorderWidth = bigDecimalArray[i];

                    foreach (CurvePointSpiro cp in preCurvesPoints[i])
                    {
                        var offset = cp.Volume_L;
                        // In the staggered flow-volume view, the third curve (i = 2) with a volume
                        // of 1.2 L is plotted at 2.2 L.
                        if (i > 0 && chartType == ChartType.FVC_FlowVolumeStaggered)
                            offset += offsetArray[i];

                        series.Points.AddXY(offset, cp.Flow_Ls);
                    }
                }

                // Aplicar la misma lógica a las curvas postbroncodilatador
                for (
                    var i = 0;
                    i < postCurvesPoints.Count && i < seriesArrayPost.Length;
                    i++
                )
                {
                    var series = seriesArrayPost[i];
                    series.BorderWidth = bigDecimalArray[i];
                    series.Color = PostColors[i];

                    foreach (CurvePointSpiro cp in postCurvesPoints[i])
                    {
                        var offset = cp.Volume_L;
                        if (i > 0 && chartType == ChartType.FVC_FlowVolumeStaggered)
                            offset += offsetArray[i];

                        series.Points.AddXY(offset, cp.Flow_Ls);
                    }
                }

                // Sets size and axes by type. FVC_Broncho_Challenge_FlowVolume falls to the
                // default 440×320. PrepareChartForAts2019 later overrides part of this.
                ConfigureFvcFlowVolumeChartType(chartType, chart1, ca1);

                // Same LLN and ULN outline as in GetChart, drawn from the same formulas.
                if (fvcPred > 0 && pefPred > 0 && fvcLln > 0 && pefLln > 0)
                {
                    seriesPredLln.Points.AddXY(0, 0);
                    seriesPredLln.Points.AddXY((pefLln * 0.12) / 2.0, pefLln);
                    seriesPredLln.Points.AddXY(fvcLln / 4.0, (pefLln * 3) / 4.0);
                    seriesPredLln.Points.AddXY(fvcLln / 2.0, pefLln / 2.0);
                    seriesPredLln.Points.AddXY((fvcLln * 3) / 4.0, pefLln / 4.0);
                    seriesPredLln.Points.AddXY(fvcLln, 0);

                    seriesPredUln.Points.AddXY(0, 0);
                    seriesPredUln.Points.AddXY(
                        ((2 * pefPred) - pefLln) * 0.12 / 2.0,
                        (2 * pefPred) - pefLln
                    );
                    seriesPredUln.Points.AddXY(
                        ((2 * fvcPred) - fvcLln) / 4.0,
                        ((2 * pefPred) - pefLln) * 3 / 4.0
                    );
                    seriesPredUln.Points.AddXY(
                        ((2 * fvcPred) - fvcLln) / 2.0,
                        ((2 * pefPred) - pefLln) / 2.0
                    );
                    seriesPredUln.Points.AddXY(
                        ((2 * fvcPred) - fvcLln) * 3 / 4.0,
                        ((2 * pefPred) - pefLln) / 4.0
                    );
                    seriesPredUln.Points.AddXY((2 * fvcPred) - fvcLln, 0);
                }

                // Same predicted-area rules as in GetChart: FEF predictions are used unless the
                // provider standard is ERS or GLI.
                if ((fvcPred > 0 && pefPred > 0) && usePredictedArea)
                {
                    var providerStandard = provider.GetPredictedProviderStandard();

                    if (
                        (fef25Pred > 0 && fef50Pred > 0 && fef75Pred > 0)
                        || providerStandard == PredictedProviderStandard.ERS_Standard
                        || providerStandard == PredictedProviderStandard.GLI_Standard
                    )
                    {
                        var pefLinePoint = pefPred * 0.06;
                        if (pefLinePoint < 0)
                            pefLinePoint = 0;

                        double[] xPoints =
                        {
                            pefLinePoint,
                            fvcPred / 4.0,
                            fvcPred / 2.0,
                            (fvcPred * 3) / 4.0,
                            fvcPred,
                        };
                        double[] yPoints =
                        {
                            pefPred,
                            fef25Pred,
                            fef50Pred,
                            fef75Pred,
                            0,
                        };

                        if (
                            providerStandard == PredictedProviderStandard.ERS_Standard
                            || providerStandard == PredictedProviderStandard.GLI_Standard
                        )
                        {
                            yPoints[1] = (pefPred * 3) / 4.0;
                            yPoints[2] = pefPred / 2.0;
                            yPoints[3] = pefPred / 4.0;
                        }

                        seriesPredArea.Points.AddXY(0, 0);

                        for (var i = 0; i < xPoints.Length; i++)
                        {
                            seriesPredArea.Points.AddXY(xPoints[i], yPoints[i]);
                        }
                    }
                }

                // Must run after ConfigureFvcFlowVolumeChartType, because it overwrites the X
                // range with −1 to 10. The Y axis keeps the −10 to 14 range from that method,
                // while the vertical zero line is drawn from −12 to 14.
                PrepareChartForAts2019(ca1, chart1);
                return chart1;

            case ChartType.FVC_VolumeTime:
            case ChartType.FVC_VolumeTimeStaggered:
            case ChartType.VC_VolumeTime:
            case ChartType.FVC_VolumeTimeAtsStandard:
                // Pixel size depends on the volume-time variant.
                switch (chartType)
                {
                    case ChartType.FVC_VolumeTimeStaggered:
                        chart1.Height = 280;
                        chart1.Width = 880;
                        break;
                    case ChartType.FVC_VolumeTime:
                        chart1.Height = 320;
                        chart1.Width = 615;
                        break;
                    case ChartType.VC_VolumeTime:
                        chart1.Width = 930;
                        chart1.Height = 320;
                        break;
                    case ChartType.FVC_VolumeTimeAtsStandard:
                        chart1.Height = 255;
                        chart1.Width = 810;
                        break;
                    default:
                        chart1.Height = 320;
                        chart1.Width = 615;
                        break;
                }

                // Time runs from −1 s, leaving room left of zero for the drawn zero line. The
                // upper limit is 15 s, or 60 s in 2 s steps for VC. Volume is 0–8 L, or −7 to 7 L
                // for VC, where the axis line is also shown.
                ca1.AxisX.Maximum = chartType == ChartType.VC_VolumeTime ? 60 : 15;
                ca1.AxisX.Minimum = -1;
                ca1.AxisX.Interval = chartType == ChartType.VC_VolumeTime ? 2 : 1;
                ca1.AxisX.LineWidth = 1;
                ca1.AxisX.LineColor = Color.Black;
                ca1.AxisX.MajorGrid.Enabled = true;
                ca1.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                ca1.AxisX.MajorTickMark.LineWidth = 0;
                ca1.AxisX.Title = JalbeRo.Properties.strings.Time + " (s)";
                ca1.AxisX.TitleForeColor = Color.Gray;
                ca1.AxisX.TitleFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
                ca1.AxisX.LabelStyle.Font = new Font("Arial", 09.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
                ca1.AxisX.LabelStyle.ForeColor = Color.Gray;

                ca1.AxisY.Minimum = chartType == ChartType.VC_VolumeTime ? -7 : 0;
                ca1.AxisY.Maximum = chartType == ChartType.VC_VolumeTime ? 7 : 8;
                ca1.AxisY.Interval = chartType == ChartType.VC_VolumeTime ? 2 : 1;
                ca1.AxisY.LineWidth = chartType == ChartType.VC_VolumeTime ? 1 : 0;
                ca1.AxisY.MajorGrid.Enabled = true;
                ca1.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
                ca1.AxisY.MajorTickMark.LineWidth = 0;
                ca1.AxisY.Title = JalbeRo.Properties.strings.Volume + " (L)";
                ca1.AxisY.TitleForeColor = Color.Gray;
                ca1.AxisY.TitleFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
                ca1.AxisY.LabelStyle.Font = new Font(
                    "Arial",
                    09.75f,
                    FontStyle.Regular,
                    GraphicsUnit.Point,
                    0
                );
                ca1.AxisY.LabelStyle.ForeColor = Color.Gray;

                // The volume-time envelope marks FEV1 at 1 s and FVC at 6 s. With fev1Pred 3.5 and
                // fev1Lln 2.8, the LLN point is (1, 2.8) and the ULN point is (1, 4.2). This needs
                // positive FEV1 values as well as positive FVC values.
                if (fvcPred > 0 && fev1Pred > 0 && fvcLln > 0 && fev1Lln > 0)
                {
                    seriesPredLln.Points.AddXY(0, 0);
                    seriesPredLln.Points.AddXY(1, fev1Lln);
                    seriesPredLln.Points.AddXY(6, fvcLln);

                    seriesPredUln.Points.AddXY(0, 0);
                    seriesPredUln.Points.AddXY(1, (2 * fev1Pred) - fev1Lln);
                    seriesPredUln.Points.AddXY(6, (2 * fvcPred) - fvcLln);
                }

                for (
                    var i = 0;
                    i < preCurvesPoints.Count && i < seriesArrayPre.Length;
                    i++
                )
                {
                    var series = seriesArrayPre[i];
                    series.BorderWidth = bigDecimalArray[i];
                    series.Color = PreColors[i];

                    // The shift is applied only for FVC_VolumeTimeStaggered, so the ATS standard
                    // and plain types overlay all curves at t = 0.
                    AddCurvePoints(
                        series,
                        preCurvesPoints[i],
                        offsetArray[i],
                        chartType == ChartType.FVC_VolumeTimeStaggered
                    );
                }

                // Aplicar la misma lógica a las curvas postbroncodilatador
                for (
                    var i = 0;
                    i < postCurvesPoints.Count && i < seriesArrayPost.Length;
                    i++
                )
                {
                    var series = seriesArrayPost[i];
                    series.BorderWidth = bigDecimalArray[i];
                    series.Color = PostColors[i];

                    AddCurvePoints(
                        series,
                        postCurvesPoints[i],
                        offsetArray[i],
                        chartType == ChartType.FVC_VolumeTimeStaggered
                    );
                }

                // A black line at x = 0 spanning the volume axis range acts as a visible zero
                // axis, because the axis itself starts at −1. Series names must be unique within
                // the chart.
                var customVerticalSeries = new Series
                {
                    Name = "customVerticalSeries",
                    ChartType = SeriesChartType.Spline,
                };
                customVerticalSeries.Points.AddXY(
                    0,
                    chartType == ChartType.VC_VolumeTime ? -7 : 0
                );
                customVerticalSeries.Points.AddXY(
                    0,
                    chartType == ChartType.VC_VolumeTime ? 7 : 8
                );
                customVerticalSeries.Color = Color.Black;
                customVerticalSeries.BorderWidth = 1;
                chart1.Series.Add(customVerticalSeries);

                // Only VC charts have negative volumes, so only they get a horizontal zero line
                // across −1 to 60 s.
                if (chartType == ChartType.VC_VolumeTime)
                {
                    var customHorizontalSeries = new Series
                    {
                        Name = "customHorizontalSeries",
                        ChartType = SeriesChartType.Spline,
                    };
                    customHorizontalSeries.Points.AddXY(
                        -1,
                        0
                    );
                    customHorizontalSeries.Points.AddXY(
                        60,
                        0
                    );
                    customHorizontalSeries.Color = Color.Black;
                    customHorizontalSeries.BorderWidth = 1;
                    chart1.Series.Add(customHorizontalSeries);
                }

                return chart1;

            default:
                throw new ArgumentException("Wrong ChartType!");
        }
    }

    /// <summary>
    /// Sets the flow-volume X range to −1 to 10 and draws black zero lines: a horizontal one across
    /// that range and a vertical one from −12 to 14. The series names match those used in the
    /// volume-time branch, but each chart only ever gets one set.
    /// </summary>
    private static void PrepareChartForAts2019(
        ChartArea chartArea,
        Chart chart
    )
    {
        var xLimits = new Tuple<double, double>(-1, 10);
        var yLimits = new Tuple<double, double>(-12, 14);

        chartArea.AxisX.Minimum = xLimits.Item1;
        chartArea.AxisX.Maximum = xLimits.Item2;
        chartArea.AxisX.MajorTickMark.LineWidth = 1;
        chartArea.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
        chartArea.AxisX.TitleFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
        chartArea.AxisX.LabelStyle.Font = new Font("Arial", 09.75f, FontStyle.Regular, GraphicsUnit.Point, 0);

        var customHorizontalSeries = new Series
        {
            Name = "customHorizontalSeries",
            ChartType = SeriesChartType.Spline,
        };
        customHorizontalSeries.Points.AddXY(xLimits.Item1, 0);
        customHorizontalSeries.Points.AddXY(xLimits.Item2, 0);
        customHorizontalSeries.Color = Color.Black;
        customHorizontalSeries.BorderWidth = 1;
        chart.Series.Add(customHorizontalSeries);

        var customVerticalSeries = new Series
        {
            Name = "customVerticalSeries",
            ChartType = SeriesChartType.Spline,
        };
        customVerticalSeries.Points.AddXY(0, yLimits.Item1);
        customVerticalSeries.Points.AddXY(0, yLimits.Item2);
        customVerticalSeries.Color = Color.Black;
        customVerticalSeries.BorderWidth = 1;

        chart.Series.Add(customVerticalSeries);
    }

    /// <summary>
    /// Converts timestamps to seconds from the first sample and drops points that come less than 50
    /// ms after the previous raw sample. With timestamps at 0, 50, 60 and 110 ms, the points at 0,
    /// 50 and 110 ms are kept and the 60 ms point is dropped. The offset is added only when
    /// isStaggered is set.
    /// </summary>
    private static void AddCurvePoints(
        Series series,
        List<CurvePoint> points,
        double timeOffset,
        bool isStaggered
    )
    {
        for (var i = 0; i < points.Count; i++)
        {
            if (i > 0)
            {
                var timeDiff = (points[i].TimeStamp - points[i - 1].TimeStamp).TotalMilliseconds;
                if (timeDiff < 50)
                    continue;
            }

            var timeSpanSeconds = (points[i].TimeStamp - points[0].TimeStamp).TotalMilliseconds / 1000.0;
            if (isStaggered)
                timeSpanSeconds += timeOffset;

            series.Points.AddXY(timeSpanSeconds, ((CurvePointSpiro)points[i]).Volume_L);
        }
    }

    /// <summary>
    /// Plots the FEV1 fall against dosage. The reference is the best pre FVC trial's FEV1. A
    /// dose-zero post trial, if present, is drawn as a flat step-1 line and becomes the extra
    /// reference for later falls. The remaining post trials, oldest first, supply the dose-response
    /// points.
    /// </summary>
    private static Chart GetBroncoChallengeChart(
        Chart bronchoChallengeChart,
        SessionSpiro sessionSpiro
    )
    {
        var fev1Fall = bronchoChallengeChart.Series["fev1FallCurve"];
        var step1Trial = bronchoChallengeChart.Series["step1TrialCurve"];
        var fall20Percent = bronchoChallengeChart.Series["fall20percentCurve"];

        // obtengo lista de pre fvc ordenadas por mejor
        var preFvcs = sessionSpiro.GetPreFvcOrderByBest(true);
        //agrego el primer punto 0,0
        fev1Fall.Points.AddXY(0.0, 0.0);

        var fevStart = preFvcs
            .FirstOrDefault()
            .GetParamaterMeasuredValue(ParameterCode.FEV1);
        double? fev1PercentPost = null;

        // obtengo lista de test ordenados por dosis y fecha
        var worstTrials = sessionSpiro.GetTrialsOrderedByDateAsc(
            TrialTypeCode.FVC,
            PrePostTrialCode.Post,
            false
        );

        //obtengo el trial con dosis 0  --- step 1
        var worstFvcPostStepOne = worstTrials.FirstOrDefault(t =>
            t.BcAgentDosage == 0
        );

        // The step-1 line runs across x = 0 to 100 at its fall value. The trial is then removed so
        // that the dose-response loop does not plot dose 0 twice.
        if (worstFvcPostStepOne != null) // step 1
        {
            // lleno el nuevo valor post
            fev1PercentPost = worstFvcPostStepOne.GetParamaterMeasuredValue(
                ParameterCode.FEV1
            );
            var fev1FallStepOne = SessionExtensions.GetFev1FallSignedValue(
                fevStart,
                null,
                (double)fev1PercentPost
            );

            //agrego el punto al nuevo grafico de step 1
            step1Trial.Points.AddXY(0.0, (float)fev1FallStepOne);
            step1Trial.Points.AddXY(100.0, (float)fev1FallStepOne);

            //remuevo la informacion de step 1 de la lista para dejarle solo el resto
            worstTrials.Remove(worstFvcPostStepOne);
        }

        // These track the axis limits while the points are added.
        var maximumDosage = 0.0; // percent Pred le agregare un X%
        var calculatedMaximum = 0.0;
        var calculatedMinimum = 0.0;

        // Both limits being 0.0 marks the first value. For falls of −5, −12 and −3: both limits
        // start at −5, −12 lowers the minimum, and −3 raises the maximum to −3. A first fall of
        // exactly 0 leaves both limits at 0, so the next value initializes them again.
        foreach (var worstTrial in worstTrials)
        {
            //obtengo fev PRE los otros trials, el post
            var fev1FallValue = fevStart.GetFev1FallSignedValue(
                fev1PercentPost,
                worstTrial.GetParamaterMeasuredValue(ParameterCode.FEV1)
            );
            //busco el maximo y el minimo
            if (calculatedMaximum == 0.0 && calculatedMinimum == 0.0)
            {
                calculatedMaximum = fev1FallValue;
                calculatedMinimum = fev1FallValue;
            }
            else if (fev1FallValue < calculatedMinimum)
            {
                calculatedMinimum = fev1FallValue;
            }
            else if (fev1FallValue > calculatedMaximum)
            {
                calculatedMaximum = fev1FallValue;
            }

            //busco la dosis mas alta
            var worstTrialDosage = worstTrial.BcAgentDosage ?? 0;
            if (maximumDosage < worstTrialDosage)
            {
                maximumDosage = worstTrialDosage;
            }

            //agrego punto a la curva
            fev1Fall.Points.AddXY(
                (double)worstTrialDosage,
                (float)Math.Round(fev1FallValue, 1)
            );
        }

        // The x axis extends 10 % past the highest dose. A maximum of 8 gives 8.8, and the
        // interval below is rounded to 0.88, which gives ten divisions.
        maximumDosage += maximumDosage / 10;

        //busco un respiro para el maximo y le agrego 10 (mas que el maximo)
        calculatedMaximum += 10;

        // With falls of −5, −12 and −3, the maximum becomes 7 and the minimum −12 is pushed down
        // to −30, so the y axis is −50 to 7. A fall of −25 is kept, giving a minimum of −45. With
        // no trials, the y axis becomes −50 to 10.
        if (calculatedMaximum < 0)
            calculatedMaximum = 20; // si es menor a 0 le doy un maximo de 20
        if (calculatedMinimum > -20)
            calculatedMinimum = -30; //si es mayor a -20 le doy un minimo de -30

        // stableciendo los maximos y minimos en relacion a cada uno
        bronchoChallengeChart.ChartAreas[0].AxisX.Minimum = 0.0;
        bronchoChallengeChart.ChartAreas[0].AxisX.Maximum = maximumDosage;

        bronchoChallengeChart.ChartAreas[0].AxisY.Minimum =
            Math.Round(calculatedMinimum) - 20;
        bronchoChallengeChart.ChartAreas[0].AxisY.Maximum = Math.Round(calculatedMaximum);

        //agrego el punto que va marcando el -20%
        fall20Percent.Points.AddXY(0.0, -20d);
        // The horizontal threshold line at a −20 % fall spans the whole dose axis.
        fall20Percent.Points.AddXY(maximumDosage, -20d);

        bronchoChallengeChart.ChartAreas[0].AxisY.Interval = 10.0;
        bronchoChallengeChart.ChartAreas[0].AxisX.Interval = Math.Round(
            maximumDosage * 0.1,
            2
        );

        bronchoChallengeChart.Height = 730;
        bronchoChallengeChart.Width = 510;

        bronchoChallengeChart.ChartAreas[0].AxisX.LineColor = Color.Gray;
        bronchoChallengeChart.ChartAreas[0].AxisX.MajorGrid.LineColor = Color.Gray;
        bronchoChallengeChart.ChartAreas[0].AxisX.MajorGrid.LineDashStyle =
            ChartDashStyle.Dot;
        // The unit is taken from the first remaining trial. The title is empty when no trials
        // remain, and a null description leaves just the label followed by a space.
        bronchoChallengeChart.ChartAreas[0].AxisX.Title =
            worstTrials.Count > 0
                ? JalbeRo.Properties.strings.Dosage
                    + " "
                    + worstTrials[0]?.DosageMeasureUnit?.Description
                : "";
        bronchoChallengeChart.ChartAreas[0].AxisX.LabelStyle.ForeColor = Color.Gray;
        bronchoChallengeChart.ChartAreas[0].AxisX.TitleForeColor = Color.Gray;
        bronchoChallengeChart.ChartAreas[0].AxisX.MajorTickMark.LineColor = Color.Gray;

        bronchoChallengeChart.ChartAreas[0].AxisY.LineColor = Color.Gray;
        bronchoChallengeChart.ChartAreas[0].AxisY.MajorGrid.LineColor = Color.Gray;
        bronchoChallengeChart.ChartAreas[0].AxisY.MajorGrid.LineDashStyle =
            ChartDashStyle.Dot;
        bronchoChallengeChart.ChartAreas[0].AxisY.Title =
            JalbeRo.Properties.strings.PercentFallFev1;
        bronchoChallengeChart.ChartAreas[0].AxisY.LabelStyle.ForeColor = Color.Gray;
        bronchoChallengeChart.ChartAreas[0].AxisY.TitleForeColor = Color.Gray;
        bronchoChallengeChart.ChartAreas[0].AxisY.MajorTickMark.LineColor = Color.Gray;

        return bronchoChallengeChart;
    }

    /// <summary>
    /// Sets the pixel size by flow-volume variant. Every variant gets volume 0–8 L in steps of 1
    /// and flow −10 to 14 L/s in steps of 2.
    /// </summary>
    private static void ConfigureFvcFlowVolumeChartType(
        ChartType chartType,
        Chart chart,
        ChartArea chartArea
    )
    {
        switch (chartType)
        {
            case ChartType.FVC_FlowVolumeStaggered:
                chart.Height = 730;
                chart.Width = 510;
                break;
            case ChartType.FVC_FlowVolume:
                chart.Height = 440;
                chart.Width = 320;
                break;
            case ChartType.FVC_FlowVolumeAtsStandard:
                chart.Height = 670;
                chart.Width = 470;
                break;
            default:
                chart.Height = 440;
                chart.Width = 320;
                break;
        }

        chartArea.AxisX.Maximum = 8;
        chartArea.AxisX.Minimum = 0;
        chartArea.AxisX.Interval = 1;
        chartArea.AxisX.LineColor = Color.Gray;
        chartArea.AxisX.MajorGrid.LineColor = Color.Gray;
        chartArea.AxisX.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
        chartArea.AxisX.Title = JalbeRo.Properties.strings.Volume + " (L)";
        chartArea.AxisX.LabelStyle.ForeColor = Color.Gray;
        chartArea.AxisX.TitleForeColor = Color.Gray;
        chartArea.AxisX.MajorTickMark.LineColor = Color.Gray;

        chartArea.AxisY.Maximum = 14;
        chartArea.AxisY.Minimum = -10;
        chartArea.AxisY.Interval = 2;
        chartArea.AxisY.LineColor = Color.Gray;
        chartArea.AxisY.MajorGrid.LineColor = Color.Gray;
        chartArea.AxisY.MajorGrid.LineDashStyle = ChartDashStyle.Dot;
        chartArea.AxisY.Title = JalbeRo.Properties.strings.Flow + " (L/s)";
        chartArea.AxisY.LabelStyle.ForeColor = Color.Gray;
        chartArea.AxisY.TitleForeColor = Color.Gray;
        chartArea.AxisY.MajorTickMark.LineColor = Color.Gray;
    }

    /// <summary>
    /// Returns the curve points of the pre trial at the given rank in ascending BestOrder. The
    /// trial type comes from the chart type. The result is null when there are not enough pre
    /// trials or when that trial has no points.
    /// </summary>
    private static List<CurvePoint> GetPreTrialCurvePoint(
        ChartType chartType,
        SessionSpiro session,
        int trialIndex
    )
    {
        var trialType = chartType.GetTrialType();
        return session
            .GetEnabledAndUndeletedTrials(trialType)
            .Where(t => t.PrePostTrial == PrePostTrialCode.Pre)
            .OrderBy(t => t.BestOrder)
            .ElementAtOrDefault(trialIndex)
            ?.CurvePoints;
    }

    /// <summary>
    /// With no Interval set, the strip line is drawn once as a single band. Min and Abs make the
    /// argument order irrelevant, so (2, 4) and (4, 2) draw the same band. Alpha 255 makes it fully
    /// opaque.
    /// </summary>
    private static void AddYBand(
        ChartArea chartArea,
        double yStart,
        double yEnd,
        Color color
    )
    {
        var strip = new StripLine
        {
            BackColor = Color.FromArgb(255, color),
            IntervalOffset = Math.Min(yStart, yEnd),
            StripWidth = Math.Abs(yEnd - yStart),
            BorderColor = Color.Gray,
        };
        chartArea.AxisY.StripLines.Add(strip);
    }

    /// <summary>
    /// Replaces the axis LabelStyle with a new one and disables the grid and tick marks. The
    /// quadrant chart's only visual guides are therefore the drawn lines and the zone labels.
    /// </summary>
    private static void ConfigureAxis(
        Axis axis,
        double min,
        double max,
        double interval,
        string title
    )
    {
        axis.Minimum = min;
        axis.Maximum = max;
        axis.Interval = interval;
        axis.MajorGrid.Enabled = axis.MajorTickMark.Enabled = false;
        axis.LabelStyle = new LabelStyle
        {
            ForeColor = Color.MediumBlue,
            Font = new Font("Arial", 20, FontStyle.Bold),
        };
        axis.LineColor = Color.MediumBlue;
        axis.LineWidth = 2;
        axis.Title = title;
        axis.TitleFont = new Font("Arial", 14, FontStyle.Bold);
    }

    /// <summary>
    /// Draws a two-point blue line that is hidden from the legend. The name must be unique among
    /// the chart's series.
    /// </summary>
    private static void AddLine(
        Chart chart,
        ChartArea ca,
        string name,
        double x1,
        double y1,
        double x2,
        double y2
    )
    {
        var line = new Series(name) { ChartType = SeriesChartType.Line };
        line.Color = Color.MediumBlue;
        line.BorderWidth = 2;
        line.IsVisibleInLegend = false;
        line.ChartArea = ca.Name;
        line.Points.AddXY(x1, y1);
        line.Points.AddXY(x2, y2);
        chart.Series.Add(line);
    }

    /// <summary>
    /// Creates a diamond-marker series that is shown in the legend. It is not added to the chart;
    /// the caller adds it once it is known to be needed.
    /// </summary>
    private static Series CreatePointSeries(
        ChartArea ca,
        string name,
        string legend,
        Color color
    )
    {
        var pointSeries = new Series(name) { ChartType = SeriesChartType.Point };
        pointSeries.MarkerStyle = MarkerStyle.Diamond;
        pointSeries.MarkerBorderColor = Color.Black;
        pointSeries.MarkerSize = 18;
        pointSeries.LegendText = legend;
        pointSeries.Color = color;
        pointSeries.IsVisibleInLegend = true;
        pointSeries.ChartArea = ca.Name;
        return pointSeries;
    }

    /// <summary>
    /// The text is centred on (x, y) in axis coordinates of the given area and clipped to it.
    /// </summary>
    private static void AddZoneText(
        Chart chart,
        ChartArea ca,
        string text,
        double x,
        double y
    )
    {
        var ann = chart.Annotations;
        var anno = new TextAnnotation
        {
            Text = text,
            ForeColor = Color.Black,
            Font = new Font("Arial", 14, FontStyle.Bold),
            AnchorX = x,
            AnchorY = y,
            Alignment = ContentAlignment.MiddleCenter,
            AnchorAlignment = ContentAlignment.MiddleCenter,
            AxisX = ca.AxisX,
            AxisY = ca.AxisY,
            ClipToChartArea = ca.Name,
        };
        ann.Add(anno);
    }
}
