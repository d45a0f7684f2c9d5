/*
 * Builds the initial chart content for a session. The constructor stores the chart, colour
 * dictionary and chart type, then picks spirometry or oximetry setup from the session's runtime
 * type. Spirometry setup chooses which trials to draw from the chart type's trial type and the
 * session's pre, post or bronchial-challenge state. It then adds predicted limit lines, an
 * optional predicted area and axis line, and one line series per trial, placed after the auxiliary
 * series already added. Trial colours go through the overridable SetLineColor, which also records
 * each trial's colour in ChartNotificationCenter.TrialColors.
 */
using RenraLio.Extension;
using RenraLio.Interfaces;
using BradeRio;
using BradeRio.Extension;
using TordaTix.Extensions;
using ValneviaUtilities.Visual;
using System.Drawing;

namespace RenraLio.Services
{
    public abstract class ValneviaChartService
    {
        /// <summary>
        /// The two type checks are independent; a session of neither type leaves the chart empty.
        /// </summary>
        public ValneviaChartService(IChart chart, ChartType chartType, Session session, Dictionary<int, ColorWrapper> colorLines)
        {
            Chart = chart;
            ColorLines = colorLines;
            _chartType = chartType;

            if (session is SessionSpiro sessionSpiro)
                InitializeSpirometryChart(sessionSpiro);

            if (session is SessionOxi sessionOxi)
                InitializeOximetryChart(sessionOxi);
        }

        protected readonly Dictionary<int, ColorWrapper> ColorLines;
        protected readonly IChart Chart;

        /// <summary>
        /// Series 0 and 1 hold the upper and lower predicted limit lines when a chart type draws
        /// them.
        /// </summary>
        private const int SeriesPredUln = 0; // predUln
        private const int SeriesPredLln = 1; // predLln
        private const int SeriesZeroLine = 2; // zeroLine

        /// <summary>
        /// Shares index 2 with SeriesZeroLine: flow-volume charts put the predicted area there and
        /// volume-time charts put the zero line there. It is also the colour offset for trials, so
        /// the first trial reads ColorLines[2], while the limit lines use ColorLines[0].
        /// </summary>
        private const int SeriesPredictedArea = 2; // Predicted and Candidates FVL

        private readonly ChartType _chartType;

        /// <summary>
        /// Set line color to provided line style identity on Chart.
        /// </summary>
        /// <param name="seriesIdentity">Line style identity.</param>
        /// <param name="colorLinesIndex">Index to read from dictionary 'ColorLines' to set on chart. (Last index in dictionary be chosen if out of range.)</param>
        protected virtual void SetLineColor(int seriesIdentity, int colorLinesIndex, TrialSpiro trial)
        {
            // With no dictionary, neither the chart colour nor the trial's entry in TrialColors is
            // set.
            if (ColorLines == null)
                return;

            // The clamp treats the keys as 0..Count-1: with 5 entries, index 7 becomes 4.
            if (colorLinesIndex >= ColorLines.Count)
                colorLinesIndex = ColorLines.Count - 1; // use last index if out of range

            var colorWrapper = ColorLines[colorLinesIndex];
            Chart.SetLineColor(seriesIdentity, colorWrapper);

            // keep strict timeStamp and color for trial
            ChartNotificationCenter.TrialColors[trial.Id] = colorWrapper;
        }

        /// <summary>
        /// Order matters: series 0 and 1 are created first, trials are chosen, and then the
        /// chart-type switch adds points, auxiliary series and trial series at indexes that depend
        /// on what came before.
        /// </summary>
        private void InitializeSpirometryChart(SessionSpiro sessionSpiro)
        {
            // FVC add predicted curve lines
            if (_chartType != ChartType.VC_VolumeTime &&
                _chartType != ChartType.VC_RealTime_VolumeTime &&
                _chartType != ChartType.MVV_VolumeTime &&
                _chartType != ChartType.Broncho_Challenge_Fev1_Fall)
            {
                // VC, MVV and bronchial-challenge charts skip these, so their trial series start
                // at index 0 rather than after the limit lines.
                Chart.AddSeries(SeriesPredUln, (int)ChartSeriesType.Line, true, default, 2); // predUln
                Chart.AddSeries(SeriesPredLln, (int)ChartSeriesType.Line, true, default, 2); // predLln

                if (ColorLines != null)
                {
                    Chart.SetLineColor(SeriesPredUln, ColorLines[0]);
                    Chart.SetLineColor(SeriesPredLln, ColorLines[0]);
                }
            }

            // A missing parameter yields 0, and every limit or area check below requires positive
            // values, so that curve is simply not drawn.
            var fvcPredicted = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC)?.PredictedValue ?? 0;
            var pefPredicted = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.PEF)?.PredictedValue ?? 0;
            var fev1Predicted = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1)?.PredictedValue ?? 0;
            var fvcLLNValue = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC)?.LlnValue ?? 0;
            var pefLLNValue = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.PEF)?.LlnValue ?? 0;
            var fev1LLNValue = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1)?.LlnValue ?? 0;

            var trials = new List<TrialSpiro>();
            var orderedTrials = new List<TrialSpiro>();
            // Starts at 2 because series 0 and 1 are taken; each auxiliary series added later
            // increments it so trial series follow them.
            var auxiliaryLineCurveCount = 2; // [0] SeriesPredUln, [1] SeriesPredLln also counted

            switch (_chartType.GetTrialType())
            {
                case TrialTypeCode.FVC:
                    // With post or challenge data, the best pre trial is drawn first, followed by
                    // the post or BRCH trials by date. The PREOnly chart always takes the else
                    // branch and shows every pre trial by date.
                    if (_chartType != ChartType.FVC_FlowVolume_PREOnly
                        && (sessionSpiro.IsPost(TrialTypeCode.FVC) || sessionSpiro.IsBronchoChall(TrialTypeCode.FVC)))
                    {
                        orderedTrials = sessionSpiro.GetPreFvcOrderByBest(true);
                        var pre = orderedTrials.ElementAtOrDefault(0);
                        if (pre is not null)
                            trials.Add(pre);

                        List<TrialSpiro> ordered = sessionSpiro.IsBronchoChall(TrialTypeCode.FVC)
                            ? sessionSpiro.GetTrialsOrderedByDateAsc(TrialTypeCode.FVC, PrePostTrialCode.BRCH, false)
                            : sessionSpiro.GetTrialsOrderedByDateAsc(TrialTypeCode.FVC, PrePostTrialCode.Post, false);

                        if (sessionSpiro.IsBronchoChall(TrialTypeCode.FVC))
                        {
                            var postFvcTrialsOrderedByBest = sessionSpiro.GetPostFvcOrderByBest(false);
                            if (postFvcTrialsOrderedByBest is not null && postFvcTrialsOrderedByBest.Any())
                            {
                                // The best post trial is appended after the BRCH trials, so it is
                                // drawn last.
                                ordered.Add(postFvcTrialsOrderedByBest.First());
                            }
                        }

                        foreach (var ordered1 in ordered)
                        {
                            trials.Add(ordered1);
                        }
                    }
                    else
                    {
                        orderedTrials = sessionSpiro.GetTrialsOrderedByDateAsc(TrialTypeCode.FVC, PrePostTrialCode.Pre, false);
                        foreach (var ordered in orderedTrials)
                        {
                            trials.Add(ordered);
                        }
                    }
                    break;
                case TrialTypeCode.VC:
                case TrialTypeCode.MVV:
                    {
                        var type = _chartType.GetTrialType();
                        // For VC and MVV, a session with post data shows the best pre trial and
                        // then all post trials by best; otherwise it shows all pre trials by best.
                        // Other trial types leave the list empty.
                        orderedTrials = sessionSpiro.GetTrialsOrderedByBest(type, PrePostTrialCode.Pre, true);

                        if (sessionSpiro.IsPost(type))
                        {
                            var pre = orderedTrials.ElementAtOrDefault(0);
                            if (pre is not null)
                            {
                                trials.Add(pre);
                            }

                            var postTrialsOrderedByBest = sessionSpiro.GetTrialsOrderedByBest(type, PrePostTrialCode.Post, true);
                            for (int i = 0; i < postTrialsOrderedByBest.Count; i++)
                            {
                                var trial = postTrialsOrderedByBest[i];
                                trials.Add(trial);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < orderedTrials.Count; i++)
                            {
                                var trial = orderedTrials[i];
                                trials.Add(trial);
                            }
                        }
                        break;
                    }
            }

            var hasTrials = trials.Count != 0;

            // Chart types not listed here reach the default and throw, after series 0 and 1 may
            // already have been added.
            switch (_chartType)
            {
                case ChartType.Broncho_Challenge_Fev1_Fall:
                    InitializeBronchoChallengeChart(sessionSpiro);
                    break;

                case ChartType.FVC_FlowVolume:
                case ChartType.FVC_FlowVolume_PREOnly:
                case ChartType.FVC_FlowVolumeStaggered:
                case ChartType.FVC_FlowVolumeAtsStandard:
                    {
                        // Limit lines need trials and all four predicted and LLN values to be
                        // positive.
                        if (hasTrials && fvcPredicted > 0 && pefPredicted > 0
                            && fvcLLNValue > 0 && pefLLNValue > 0)
                        {
                            // LLN flow-volume shape: origin, peak at x = PEF_LLN·0.06, then flow
                            // falling by quarters to zero at FVC_LLN. With PEF_LLN 8 and FVC_LLN 4
                            // the points are (0,0), (0.48,8), (1,6), (2,4), (3,2), (4,0).
                            Chart.AddPoint(SeriesPredLln, 0, 0);
                            Chart.AddPoint(SeriesPredLln, (float)(pefLLNValue * 0.12 / 2), (float)pefLLNValue);
                            Chart.AddPoint(SeriesPredLln, (float)(fvcLLNValue / 4), (float)(pefLLNValue * 3 / 4));
                            Chart.AddPoint(SeriesPredLln, (float)(fvcLLNValue / 2), (float)(pefLLNValue / 2));
                            Chart.AddPoint(SeriesPredLln, (float)(fvcLLNValue * 3 / 4), (float)(pefLLNValue / 4));
                            Chart.AddPoint(SeriesPredLln, (float)fvcLLNValue, 0.0f);

                            // The ULN reflects the LLN about the predicted value, 2·pred − LLN:
                            // PEF predicted 10 with LLN 8 gives a peak of 12.
                            Chart.AddPoint(SeriesPredUln, 0, 0);
                            Chart.AddPoint(SeriesPredUln, (float)((2 * pefPredicted - pefLLNValue) * 0.12 / 2), (float)(2 * pefPredicted - pefLLNValue));
                            Chart.AddPoint(SeriesPredUln, (float)((2 * fvcPredicted - fvcLLNValue) / 4), (float)((2 * pefPredicted - pefLLNValue) * 3 / 4));
                            Chart.AddPoint(SeriesPredUln, (float)((2 * fvcPredicted - fvcLLNValue) / 2), (float)((2 * pefPredicted - pefLLNValue) / 2));
                            Chart.AddPoint(SeriesPredUln, (float)((2 * fvcPredicted - fvcLLNValue) * 3 / 4), (float)((2 * pefPredicted - pefLLNValue) / 4));
                            Chart.AddPoint(SeriesPredUln, (float)(2 * fvcPredicted - fvcLLNValue), 0.0f);
                        }

                        // Called once here unconditionally; the condition below calls it again and
                        // uses its result to decide whether the area series is built.
                        Chart.AddPredictedArea();

                        // Predicted and Candidates FVL
                        if (hasTrials && fvcPredicted > 0 && pefPredicted > 0 && Chart.AddPredictedArea())
                        {
                            var fef25Predicted = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF25)?.PredictedValue ?? 0;
                            var fef50Predicted = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF50)?.PredictedValue ?? 0;
                            var fef75Predicted = sessionSpiro.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF75)?.PredictedValue ?? 0;

                            var provider = sessionSpiro.SpirometryDetails.PrimaryPredictedProvider;
                            var providerStandard = provider.GetPredictedProviderStandard();
                            // The area is drawn when all three FEF predictions are positive, or
                            // for GLI and ERS providers, whose FEF points are derived from
                            // predicted PEF instead.
                            if ((fef25Predicted > 0 && fef50Predicted > 0 && fef75Predicted > 0)
                                || providerStandard == PredictedProviderStandard.GLI_Standard || providerStandard == PredictedProviderStandard.ERS_Standard)  // Y2012 and Y1983 derive the Y data points from the predicted PEF
                            {
                                // x of the peak is 6% of predicted PEF, clamped at 0.
                                double pef = pefPredicted * 0.06;
                                if (pef < 0) pef = 0;

                                // Five points after the origin. With FVC 4 and PEF 10 under GLI,
                                // the points are (0.6,10), (1,7.5), (2,5), (3,2.5), (4,0).
                                double[] predXValues = [pef, fvcPredicted / 4, fvcPredicted / 2, fvcPredicted * 3 / 4, fvcPredicted];
                                double[] predYValues = [pefPredicted, fef25Predicted, fef50Predicted, fef75Predicted, 0];

                                if (providerStandard == PredictedProviderStandard.GLI_Standard || providerStandard == PredictedProviderStandard.ERS_Standard)
                                {
                                    predYValues[1] = pefPredicted * 3 / 4; // predFef25 = predPef * 3 / 4
                                    predYValues[2] = pefPredicted / 2; // predFef50 = predPef / 2
                                    predYValues[3] = pefPredicted / 4; // predFef75 = predPef / 4
                                }

                                Chart.AddAreaSerie(SeriesPredictedArea);
                                Chart.AddPoint(SeriesPredictedArea, 0, 0);
                                for (int i = 0; i < predXValues.Length; i++)
                                {
                                    Chart.AddPoint(SeriesPredictedArea, (float)predXValues[i], (float)predYValues[i]);
                                }

                                // The area occupies index 2, so the axis line and trials move up
                                // by one.
                                auxiliaryLineCurveCount++;
                            }
                        }

                        // A black vertical line at x = 0 from −13 to 15 is added for every
                        // flow-volume type except staggered.
                        if (trials.Count > 0 && _chartType != ChartType.FVC_FlowVolumeStaggered)
                        {
                            Chart.AddSeries(auxiliaryLineCurveCount, null, false, 0, 1.5d);
                            Chart.SetLineColor(auxiliaryLineCurveCount, new ColorWrapper(Color.Black));
                            Chart.AddPoint(auxiliaryLineCurveCount, 0, -13);
                            Chart.AddPoint(auxiliaryLineCurveCount, 0, 15);
                            auxiliaryLineCurveCount++;
                        }

                        // Staggered charts shift each later trial 0.5 L to the right: trial 0 by
                        // 0, trial 1 by 0.5, trial 2 by 1.0.
                        double trialVolumeMinus = 0;
                        for (int i = 0; i < trials.Count; i++)
                        {
                            var trial = trials[i];
                            // With limits, area and axis line, aux is 4, so trials occupy 4, 5 and
                            // so on, and trial i uses colour i + 2.
                            Chart.AddSeries(i + auxiliaryLineCurveCount, (int)ChartSeriesType.Line, false, trial.Id, 0);
                            SetLineColor(i + auxiliaryLineCurveCount, i + SeriesPredictedArea, trial);

                            foreach (CurvePointSpiro data in trial.CurvePoints)
                            {
                                Chart.AddPoint(i + auxiliaryLineCurveCount, (float)(data.Volume_L + trialVolumeMinus), (float)data.Flow_Ls);
                            }

                            if (_chartType == ChartType.FVC_FlowVolumeStaggered)
                                trialVolumeMinus += 0.5;
                        }
                        break;
                    }

                case ChartType.FVC_VolumeTime:
                case ChartType.FVC_VolumeTimeStaggered:
                case ChartType.FVC_VolumeTimeAtsStandard:
                    {
                        // predicted VT lines
                        if (hasTrials && fvcPredicted > 0 && fev1Predicted > 0 && fvcLLNValue > 0 && fev1LLNValue > 0)
                        {
                            // LLN volume-time line: (0,0), then FEV1 LLN at 1 s and FVC LLN at 6
                            // s.
                            Chart.AddPoint(SeriesPredLln, 0, 0);
                            Chart.AddPoint(SeriesPredLln, 1, (float)fev1LLNValue);
                            Chart.AddPoint(SeriesPredLln, 6, (float)fvcLLNValue);

                            Chart.AddPoint(SeriesPredUln, 0, 0);
                            // The same 2·pred − LLN reflection as the flow-volume ULN.
                            Chart.AddPoint(SeriesPredUln, 1, (float)(2 * fev1Predicted - fev1LLNValue));
                            Chart.AddPoint(SeriesPredUln, 6, (float)(2 * fvcPredicted - fvcLLNValue));
                        }

                        var trialVolumeMinus = 0.0d;

                        // The chart type here is always a volume-time type, so the zero line (x =
                        // 0, y 0..10) is added whenever there are trials. Its fixed index 2
                        // matches aux before the increment.
                        if (trials.Count > 0 && _chartType != ChartType.FVC_FlowVolumeStaggered)
                        {
                            Chart.AddSeries(SeriesZeroLine, null, false, 0, 1);
                            Chart.SetLineColor(SeriesZeroLine, new ColorWrapper(Color.Black));
                            Chart.AddPoint(SeriesZeroLine, 0, 0);
                            Chart.AddPoint(SeriesZeroLine, 0, 10);
                            auxiliaryLineCurveCount++;
                        }

                        for (int i = 0; i < trials.Count; i++)
                        {
                            var trial = trials[i];
                            Chart.AddSeries(i + auxiliaryLineCurveCount, (int)ChartSeriesType.Line, false, trial.Id, 0);
                            SetLineColor(i + auxiliaryLineCurveCount, i + SeriesPredictedArea, trial);

                            // Filter entries...
                            var points = trial.CurvePoints
                                .Cast<CurvePointSpiro>()
                                .GroupBy(c => c.TimeStamp)
                                .Select(cvp => new CurvePointSpiro(0, cvp.Min(cv => cv.Volume_L), cvp.Key))
                                .ToList();

                            // Only one trailing point with non-positive volume is removed.
                            if (points.Any() && points[points.Count - 1].Volume_L <= 0)
                                points.RemoveAt(points.Count - 1);

                            // A trial left with no points keeps its empty series and colour.
                            if (points.Count == 0) 
                                continue;

                            CurvePointSpiro start = points[0];

                            // Here this holds for every volume-time type, so each trial is shifted
                            // by its VEXT and timed from the returned starting index.
                            if (_chartType != ChartType.FVC_FlowVolumeStaggered)
                            {
                                var parameterVext = trial.Parameters.SingleOrDefault(p => p.Code == ParameterCode.VEXT);

                                points = CurvePointsUtility.ShiftVolumeTimeCurveBasedOnExtrapolatedVolume(points, parameterVext, out var startingIndex);
                                start = points.ElementAt(startingIndex);
                            }

                            for (int j = 0; j < points.Count; j++)
                            {
                                CurvePointSpiro point = points[j];
                                // Seconds from the start point; points more than 1 s before it are
                                // dropped. If the start is at 0.4 s, a point at 0 s plots at −0.4
                                // s, and one at −0.8 s is skipped.
                                var elapsedTime = (point.TimeStamp - start.TimeStamp).TotalMilliseconds / 1000;

                                if (elapsedTime > -1)
                                {
                                    Chart.AddPoint(i + auxiliaryLineCurveCount, (float)(elapsedTime + trialVolumeMinus), (float)point.Volume_L);

                                    if (_chartType == ChartType.FVC_FlowVolumeStaggered)
                                        trialVolumeMinus += 0.5;
                                }
                            }
                        }

                        // Fixed x range of −1 to 15 s.
                        Chart.SetAxisMinMax(ChartAxis.AXIS_X, -1, 15);
                        break;
                    }

                case ChartType.MVV_VolumeTime:
                case ChartType.VC_VolumeTime:
                    {
                        // With no trials, one empty series at index 0 is still created.
                        if (!trials.Any())
                        {
                            Chart.AddSeries(0, axes: (int)ChartSeriesType.Line, false, 0, 0);
                        }

                        for (int i = 0; i < trials.Count; i++)
                        {
                            var trial = trials[i];
                            Chart.AddSeries(i, axes: (int)ChartSeriesType.Line, false, trial.Id, 0);
                            // These types have no auxiliary series, so trial i sits at index i and
                            // still takes colour i + 2.
                            SetLineColor(i, i + SeriesPredictedArea, trials[i]);

                            var points = trial.CurvePoints;
                            for (int j = 0; j < points.Count; j++)
                            {
                                var point = (CurvePointSpiro)points[j];

                                // Time is measured from each trial's first raw point, with no VEXT
                                // shift.
                                TimeSpan elapsedTimeSpan = point.TimeStamp - points[0].TimeStamp;
                                var elapsedTime = elapsedTimeSpan.TotalMilliseconds / 1000;
                                Chart.AddPoint(i, (float)elapsedTime, (float)point.Volume_L);
                            }
                        }
                        break;
                    }

                default:
                    throw new ArgumentException("Wrong ChartType!");
            }

            return;
        }

        /// <summary>
        /// Adds one bar series at index 0 whose X values are the session's percentages and whose Y
        /// values are null; other chart types return after only the empty bar series has been
        /// added.
        /// </summary>
        private void InitializeOximetryChart(SessionOxi sessionOxi)
        {
            Chart.AddBar(0);

            switch (_chartType)
            {
                case ChartType.OXY_SpO2Bar:
                    Chart.CustomLabel(0, ValneviaChartConstants.SpO2Labels);
                    foreach (double percentage in sessionOxi.GetSpO2BarChartPercentages())
                    {
                        Chart.AddPoint(0, (float)percentage, null); // no Y value for bars
                    }
                    break;
                case ChartType.OXY_BpmBar:
                    Chart.CustomLabel(0, ValneviaChartConstants.BpmLabels);
                    foreach (double percentage in sessionOxi.GetBpmBarChartPercentages())
                    {
                        Chart.AddPoint(0, (float)percentage, null); // no Y value for bars
                    }
                    break;
                case ChartType.OXY_SleepDesatBar:
                    Chart.CustomLabel(0, ValneviaChartConstants.SleepDesatLabel);
                    foreach (double percentage in sessionOxi.GetSleepDesatBarChartPercentages())
                    {
                        Chart.AddPoint(0, (float)percentage, null); // no Y value for bars
                    }
                    break;

                default:
                    return;
            }
        }

        private void InitializeBronchoChallengeChart(SessionSpiro sessionSpiro)
        {
            // The best pre trial's FEV1 is the baseline; series 0 starts at the origin with points
            // and marks shown.
            var preTrials = sessionSpiro.GetPreFvcOrderByBest(true);

            const int Index = 0;
            Chart.AddLineSeries(Index);

            Chart.AddPoint(Index, 0, 0);
            Chart.ShowLineSeriesPointsAndMarks(Index, true);

            var thePreTrial = preTrials.FirstOrDefault();
            // Without a pre trial, the chart keeps only the origin point and no axis setup.
            if (thePreTrial is null)
                return;

            var fev1PreTest = thePreTrial.GetParamaterMeasuredValue(ParameterCode.FEV1);
            double? preFev1PreBcAgent = null;

            var preFev1Post = sessionSpiro.GetTrialsOrderedByDateAsc(TrialTypeCode.FVC, PrePostTrialCode.BRCH, false);
            // The first BRCH trial by date with dosage 0 is treated as the diluent step.
            var postPreBcAgent = preFev1Post.FirstOrDefault(t => t.BcAgentDosage == 0);
            double diluentFev1Fall = 0;

            if (postPreBcAgent != null)
            {
                var secondaryLineChartIndex = 1;
                Chart.AddSeries(secondaryLineChartIndex, (int)ChartSeriesType.Line, true, 666, 0);

                // Its FEV1 becomes the reference for later falls, and it is drawn as a separate
                // violet line at series 1.
                preFev1PreBcAgent = postPreBcAgent.GetParamaterMeasuredValue(ParameterCode.FEV1);

                // Fev1Fall
                diluentFev1Fall = SessionExtensions.GetFev1FallSignedValue(fev1PreTest, null, preFev1PreBcAgent.Value);

                Chart.SetLineColor(secondaryLineChartIndex, new ColorWrapper(Color.Violet));

                // Removing it keeps the diluent off the dose curve.
                preFev1Post.Remove(postPreBcAgent);
            }

            var maxX = 0.0;
            var maxY = 0.0;
            var minY = 0.0;

            foreach (var item in preFev1Post)
            {
                var fev1Fall = SessionExtensions.GetFev1FallSignedValue(fev1PreTest, preFev1PreBcAgent, item.GetParamaterMeasuredValue(ParameterCode.FEV1));

                // determine max and min Y value
                if (maxY == 0 && minY == 0)
                {
                    maxY = fev1Fall;
                    minY = fev1Fall;
                }
                else if (fev1Fall < minY)
                {
                    minY = fev1Fall;
                }
                else if (fev1Fall > maxY)
                {
                    maxY = fev1Fall;
                }

                // determine max X
                var positionX = item.BcAgentDosage.GetValueOrDefault();
                if (maxX < positionX)
                    maxX = positionX;

                // Fall is rounded to one decimal for display only; the bounds use the unrounded
                // value.
                Chart.AddPoint(Index, positionX, (float)Math.Round(fev1Fall, 1));
            }

            // add some margin
            maxX += maxX / 10;
            // Margins: x grows by 10%, y max by 10, a max still below 0 becomes 20, and a min
            // above −20 becomes −30. With maxX 8, maxY 3 and minY −12, the axes become 0..8.8 and
            // −50..13.
            maxY += 10;
            if (maxY < 0) maxY = 20;
            if (minY > -20) minY = -30;

            if (postPreBcAgent != null)
            {
                // The diluent line spans the whole x range at a constant fall.
                Chart.AddPoint(1, 0, (float)diluentFev1Fall);
                Chart.AddPoint(1, (float)maxX, (float)diluentFev1Fall);
            }

            Chart.SetAxisMinMax(ChartAxis.AXIS_X, 0.0, maxX);
            Chart.SetAxisMinMax(ChartAxis.AXIS_Y, Math.Round(minY) - 20, Math.Round(maxY));
            // Uses the same Y range as the Y axis, with position −20.
            Chart.AddCustomHorizontalAxisAt(new Tuple<double, double>(Math.Round(minY) - 20, Math.Round(maxY)), -20);
            Chart.SetLineColor(0, new ColorWrapper(Color.Red));
            
            // Ticks are a tenth of the x range: maxX 8.8 gives 0.88.
            var incrementValue = Math.Round(maxX * 0.1, 2);
            Chart.UpdateAxesTicks(Index, incrementValue);
        }
    }
}
