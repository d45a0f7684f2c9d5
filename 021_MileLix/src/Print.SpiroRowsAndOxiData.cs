/*
 * Turns spirometry parameter lists into ReportSpiroRow objects and fills generic oximetry data.
 * Both row builders walk bestAndPredictedValues by index, read the matching entries of the pre and
 * post lists at the same index, and format numbers as text. A zero value shows as "-", except for
 * FVC. Each finished row is added to the report. FillOxiData chooses a filler by print type. The
 * generic filler averages curve points and reads stored parameters, printing "-" when one of its
 * threshold parameters is absent.
 */
using RenraLio;
using BradeRio;
using BradeRio.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TordaTix;

namespace MileLix
{
    public partial class Print
    {
        /// <summary>
        /// rows must have at least as many entries as bestAndPredictedValues. p1, any non-empty p2
        /// and p3, and, when isPost is true, bestPostParametersToPrint and each list in
        /// listOfPostParameters must line up with bestAndPredictedValues by index. In post mode
        /// listOfPostParameters must not be null.
        /// </summary>
        private static void CreateReportSpiroRowsThreeBestsCurvesConfig(ReportSpiroRow[] rows, List<ParameterSpiro> bestAndPredictedValues, List<ParameterSpiro> p1, List<ParameterSpiro> p2, List<ParameterSpiro> p3, List<ParameterSpiro> bestPostParametersToPrint, SessionSpiro sessionSpiro, ReportSpiro reportSpiro, bool isPost, PrintConfiguration printConfiguration, List<List<ParameterSpiro>> listOfPostParameters)
        {
            for (var i = 0; i < bestAndPredictedValues.Count; i++)
            {
                // FVC is the one code whose zero values still print as numbers: an FVC of 0 shows
                // "0.00", while a zero FEV1 shows "-".
                var isFvc = bestAndPredictedValues[i].Code == ParameterCode.FVC;

                rows[i].ParameterName = bestAndPredictedValues[i].Name;
                // Predicted value and z-score are rounded to two places and printed with N2, so
                // 3.456 becomes "3.46"; exactly 0 shows "-".
                rows[i].PredictedValue = bestAndPredictedValues[i].PredictedValue == 0 ? "-" : Math.Round(bestAndPredictedValues[i].PredictedValue, 2).ToString("N2");
                rows[i].ZscorePre = bestAndPredictedValues[i].zScoreValue == 0 ? "-" : Math.Round(bestAndPredictedValues[i].zScoreValue, 2).ToString("N2");
                
                // The post z-score is filled only when best post parameters exist, and ZscorePost
                // is otherwise left unset.
                if (bestPostParametersToPrint != null && bestPostParametersToPrint.Count > 0)
                {
                    rows[i].ZscorePost = bestPostParametersToPrint[i].zScoreValue == 0 ? "-" : Math.Round(bestPostParametersToPrint[i].zScoreValue, 2).ToString("N2");
                }
                
                rows[i].Pre1 = p1[i].MeasuredValue == 0 && !isFvc ? "-" : p1[i].MeasuredValue.ToString("N2");

                // In the small spiro print, PEF and the FEF codes are divided by 100 and shown
                // with an empty unit cell: an LLN of 412 becomes "4.12". Their percent predicted
                // prints even when it is zero.
                if (printConfiguration.PrintType == PrintType.SpiroSmall)
                {
                    if (bestAndPredictedValues[i].Code == ParameterCode.PEF ||
                        bestAndPredictedValues[i].Code == ParameterCode.FEF2575 ||
                        bestAndPredictedValues[i].Code == ParameterCode.FEF75 ||
                        bestAndPredictedValues[i].Code == ParameterCode.FEF75)
                    {
                        rows[i].LLN = Math.Round(bestAndPredictedValues[i].LlnValue, 2) > 0 ? Math.Round(bestAndPredictedValues[i].LlnValue / 100, 2).ToString("N2") : "-";
                        rows[i].BestFromAllLoop = bestAndPredictedValues[i].MeasuredValue == 0 && !isFvc ? "-" : Math.Round(bestAndPredictedValues[i].MeasuredValue / 100, 2).ToString("N2");
                        rows[i].BestPercPred = bestAndPredictedValues[i].MeasuredValuePercPred.ToString("N2");
                        rows[i].ParameterUM = "";
                    }
                    else
                    {
                        rows[i].LLN = Math.Round(bestAndPredictedValues[i].LlnValue, 2) > 0 ? Math.Round(bestAndPredictedValues[i].LlnValue, 2).ToString("N2") : "-";
                        rows[i].BestFromAllLoop = bestAndPredictedValues[i].MeasuredValue == 0 && !isFvc ? "-" : bestAndPredictedValues[i].MeasuredValue.ToString("N2");
                        rows[i].BestPercPred = bestAndPredictedValues[i].MeasuredValuePercPred == 0 ? "-" : bestAndPredictedValues[i].MeasuredValuePercPred.ToString("N2");
                        rows[i].ParameterUM = bestAndPredictedValues[i].MeasureUnit.ToCustomString();
                    }
                }
                else
                {
                    // Other print types show raw values with N2 and the unit text from
                    // MeasureUnit.ToCustomString.
                    rows[i].LLN = Math.Round(bestAndPredictedValues[i].LlnValue, 2) > 0 ? Math.Round(bestAndPredictedValues[i].LlnValue, 2).ToString("N2") : "-";
                    rows[i].BestFromAllLoop = bestAndPredictedValues[i].MeasuredValue == 0 && !isFvc ? "-" : bestAndPredictedValues[i].MeasuredValue.ToString("N2");
                    rows[i].BestPercPred = bestAndPredictedValues[i].MeasuredValuePercPred == 0 ? "-" : bestAndPredictedValues[i].MeasuredValuePercPred.ToString("N2");
                    rows[i].ParameterUM = bestAndPredictedValues[i].MeasureUnit.ToCustomString();
                }

                if (p2 != null && p2.Count > 0)
                {
                    rows[i].Pre2 = p2[i].MeasuredValue == 0 && !isFvc ? "-" : p2[i].MeasuredValue.ToString("N2");
                }
                else
                {
                    // A single space marks a missing pre-trial column.
                    rows[i].Pre2 = " ";
                }
                if (p3 != null && p3.Count > 0)
                {
                    rows[i].Pre3 = p3[i].MeasuredValue == 0 && !isFvc ? "-" : p3[i].MeasuredValue.ToString("N2");
                }
                else
                {
                    rows[i].Pre3 = " ";
                }

                if (isPost)
                {
                    // Post values of PEF and the FEF codes in the small print get the same
                    // division by 100 as the pre values.
                    var isSpirometrySmallPrint = printConfiguration.PrintType == PrintType.SpiroSmall && (bestAndPredictedValues[i].Code == ParameterCode.PEF ||
                                                                                                          bestAndPredictedValues[i].Code == ParameterCode.FEF2575 ||
                                                                                                          bestAndPredictedValues[i].Code == ParameterCode.FEF75 ||
                                                                                                          bestAndPredictedValues[i].Code == ParameterCode.FEF75);

                    // At most three post trials are shown, whatever the number of lists.
                    var maxPostIterations = Math.Min(listOfPostParameters.Count, 3);
                    for (var j = 0; j < maxPostIterations; j++)
                    {
                        var value = listOfPostParameters[j][i].MeasuredValue;
                        // Non-FVC zeros print "-", small-print PEF and FEF values are divided by
                        // 100, and all other values print with N2.
                        var postVal = value == 0 && !isFvc ? "-" : isSpirometrySmallPrint ? Math.Round(value / 100, 2).ToString("N2") : value.ToString("N2");

                        // Index j selects the column, so the first post list fills Post1, the
                        // second Post2 and the third Post3.
                        switch (j)
                        {
                            case 0:
                                rows[i].Post1 = postVal;
                                break;
                            case 1:
                                rows[i].Post2 = postVal;
                                break;
                            case 2:
                                rows[i].Post3 = postVal;
                                break;
                        }

                        rows[i].BestPostValue = bestPostParametersToPrint[i].MeasuredValue == 0 && !isFvc ? "-" : Math.Round(bestPostParametersToPrint[i].MeasuredValue, 2).ToString("N2");
                    }

                    // Columns without a post trial are blanked with empty strings, so a single
                    // post list leaves Post2 and Post3 empty.
                    if (listOfPostParameters.Count < 2)
                    {
                        rows[i].Post2 = "";
                    }
                    if (listOfPostParameters.Count < 3)
                    {
                        rows[i].Post3 = "";
                    }

                    // When FVC has a zero on either side, the change prints "0.00" instead of
                    // dividing.
                    if ((bestAndPredictedValues[i].MeasuredValue == 0 || bestPostParametersToPrint[i].MeasuredValue == 0) && isFvc)
                    {
                        rows[i].PostChg = "0.00";
                    }
                    else
                    {
                        // This is the percent change from best pre to best post: pre 2.00 and post
                        // 2.30 give (2.30 - 2.00) / 2.00 * 100 = 15.00. For other codes, a zero on
                        // either side prints "-".
                        rows[i].PostChg = bestAndPredictedValues[i].MeasuredValue == 0 || bestPostParametersToPrint[i].MeasuredValue == 0 ? "-" : Math.Round((bestPostParametersToPrint[i].MeasuredValue - bestAndPredictedValues[i].MeasuredValue) / bestAndPredictedValues[i].MeasuredValue * 100, 2).ToString("N2");
                    }
                }

                // PEF_Lm rows are rewritten at the end in whole numbers with N0, overriding
                // earlier cells: 412.6 shows "413", and zero prints "-" even for FVC rules.
                if (bestAndPredictedValues[i].Code == ParameterCode.PEF_Lm)
                {
                    rows[i].PredictedValue = bestAndPredictedValues[i].PredictedValue == 0 ? "-" : Math.Round(bestAndPredictedValues[i].PredictedValue, 0).ToString("N0");
                    rows[i].Pre1 = p1[i].MeasuredValue == 0 ? "-" : p1[i].MeasuredValue.ToString("N0");
                    rows[i].BestFromAllLoop = bestAndPredictedValues[i].MeasuredValue == 0 ? "-" : bestAndPredictedValues[i].MeasuredValue.ToString("N0");
                    if (p2 != null)
                    {
                        rows[i].Pre2 = p2[i].MeasuredValue == 0 ? "-" : p2[i].MeasuredValue.ToString("N0");
                    }
                    if (p3 != null)
                    {
                        rows[i].Pre3 = p3[i].MeasuredValue == 0 ? "-" : p3[i].MeasuredValue.ToString("N0");
                    }
                    if (listOfPostParameters != null)
                    {
                        // Post1 reads the first list without a count check, so a non-null
                        // listOfPostParameters must contain at least one list.
                        rows[i].Post1 = listOfPostParameters[0][i].MeasuredValue == 0 ? "-" : listOfPostParameters[0][i].MeasuredValue.ToString("N0");
                        if (listOfPostParameters.Count > 1)
                        {
                            rows[i].Post2 = listOfPostParameters[1][i].MeasuredValue == 0 ? "-" : listOfPostParameters[1][i].MeasuredValue.ToString("N0");
                        }
                        else
                        {
                            rows[i].Post2 = "";
                        }
                        if (listOfPostParameters.Count > 2)
                        {
                            rows[i].Post3 = listOfPostParameters[2][i].MeasuredValue == 0 ? "-" : listOfPostParameters[2][i].MeasuredValue.ToString("N0");
                        }
                        else
                        {
                            rows[i].Post3 = "";
                        }
                    }
                }

                // The row is added only after every cell, including the PEF_Lm overrides, is set.
                reportSpiro.AddRow(rows[i]);
            }
        }
        /// <summary>
        /// Uses the same pre-column rules as the three-curve builder, but post data come from the
        /// single bestPostParametersToPrint list. That list fills Post, PostPercPred and PostChg,
        /// and all three get a single space when isPost is false.
        /// </summary>
        private static void CreateReportSpiroRowsNormalConfig(ReportSpiroRow[] rows, List<ParameterSpiro> bestAndPredictedValues, List<ParameterSpiro> p1, List<ParameterSpiro> p2, List<ParameterSpiro> p3, List<ParameterSpiro> bestPostParametersToPrint, SessionSpiro sessionSpiro, ReportSpiro reportSpiro, bool isPost, PrintConfiguration printConfiguration)
        {
            for (var i = 0; i < bestAndPredictedValues.Count; i++)
            {
                var isFvc = bestAndPredictedValues[i].Code == ParameterCode.FVC;

                rows[i].ParameterName = bestAndPredictedValues[i].Name;
                rows[i].PredictedValue = bestAndPredictedValues[i].PredictedValue == 0 ? "-" : Math.Round(bestAndPredictedValues[i].PredictedValue, 2).ToString("N2");
                rows[i].ZscorePre = bestAndPredictedValues[i].zScoreValue == 0 ? "-" : Math.Round(bestAndPredictedValues[i].zScoreValue, 2).ToString("N2");

                if (bestPostParametersToPrint != null && bestPostParametersToPrint.Count > 0)
                {
                    rows[i].ZscorePost = bestPostParametersToPrint[i].zScoreValue == 0 ? "-" : Math.Round(bestPostParametersToPrint[i].zScoreValue, 2).ToString("N2");
                }

                rows[i].Pre1 = p1[i].MeasuredValue == 0 && !isFvc ? "-" : p1[i].MeasuredValue.ToString("N2");

                if (printConfiguration.PrintType == PrintType.SpiroSmall)
                {
                    if (bestAndPredictedValues[i].Code == ParameterCode.PEF ||
                        bestAndPredictedValues[i].Code == ParameterCode.FEF2575 ||
                        bestAndPredictedValues[i].Code == ParameterCode.FEF75 ||
                        bestAndPredictedValues[i].Code == ParameterCode.FEF75)
                    {
                        rows[i].LLN = Math.Round(bestAndPredictedValues[i].LlnValue, 2) > 0 ? Math.Round(bestAndPredictedValues[i].LlnValue / 100, 2).ToString("N2") : "-";
                        rows[i].BestFromAllLoop = bestAndPredictedValues[i].MeasuredValue == 0 && !isFvc ? "-" : Math.Round(bestAndPredictedValues[i].MeasuredValue / 100, 2).ToString("N2");
                        rows[i].BestPercPred = bestAndPredictedValues[i].MeasuredValuePercPred.ToString("N2");
                        rows[i].ParameterUM = "";
                    }
                    else
                    {
                        rows[i].LLN = Math.Round(bestAndPredictedValues[i].LlnValue, 2) > 0 ? Math.Round(bestAndPredictedValues[i].LlnValue, 2).ToString("N2") : "-";
                        rows[i].BestFromAllLoop = bestAndPredictedValues[i].MeasuredValue == 0 && !isFvc ? "-" : bestAndPredictedValues[i].MeasuredValue.ToString("N2");
                        rows[i].BestPercPred = bestAndPredictedValues[i].MeasuredValuePercPred == 0 ? "-" : bestAndPredictedValues[i].MeasuredValuePercPred.ToString("N2");
                        rows[i].ParameterUM = bestAndPredictedValues[i].MeasureUnit.ToCustomString();
                    }
                }
                else
                {
                    rows[i].LLN = Math.Round(bestAndPredictedValues[i].LlnValue, 2) > 0 ? Math.Round(bestAndPredictedValues[i].LlnValue, 2).ToString("N2") : "-";
                    rows[i].BestFromAllLoop = bestAndPredictedValues[i].MeasuredValue == 0 && !isFvc ? "-" : bestAndPredictedValues[i].MeasuredValue.ToString("N2");
                    rows[i].BestPercPred = bestAndPredictedValues[i].MeasuredValuePercPred == 0 ? "-" : bestAndPredictedValues[i].MeasuredValuePercPred.ToString("N2");
                    rows[i].ParameterUM = bestAndPredictedValues[i].MeasureUnit.ToCustomString();
                }

                if (p2 != null && p2.Count > 0)
                {
                    rows[i].Pre2 = p2[i].MeasuredValue == 0 && !isFvc ? "-" : p2[i].MeasuredValue.ToString("N2");
                }
                else
                {
                    rows[i].Pre2 = " ";
                }
                if (p3 != null && p3.Count > 0)
                {
                    rows[i].Pre3 = p3[i].MeasuredValue == 0 && !isFvc ? "-" : p3[i].MeasuredValue.ToString("N2");
                }
                else
                {
                    rows[i].Pre3 = " ";
                }

                if (isPost)
                {
                    if (printConfiguration.PrintType == PrintType.SpiroSmall)
                    {
                        if (bestAndPredictedValues[i].Code == ParameterCode.PEF ||
                            bestAndPredictedValues[i].Code == ParameterCode.FEF2575 ||
                            bestAndPredictedValues[i].Code == ParameterCode.FEF75 ||
                            bestAndPredictedValues[i].Code == ParameterCode.FEF75)
                        {
                            // Small-print PEF and FEF post values are divided by 100, like the pre
                            // values, so 450 shows "4.50".
                            rows[i].Post = bestPostParametersToPrint[i].MeasuredValue == 0 && !isFvc ? "-" : Math.Round(bestPostParametersToPrint[i].MeasuredValue / 100, 2).ToString("N2");
                        }
                        else
                        {
                            rows[i].Post = bestPostParametersToPrint[i].MeasuredValue == 0 && !isFvc ? "-" : bestPostParametersToPrint[i].MeasuredValue.ToString("N2");
                        }
                    }
                    else
                    {
                        rows[i].Post = bestPostParametersToPrint[i].MeasuredValue == 0 && !isFvc ? "-" : bestPostParametersToPrint[i].MeasuredValue.ToString("N2");
                    }

                    // Post percent predicted prints "-" for exactly zero.
                    rows[i].PostPercPred = bestPostParametersToPrint[i].MeasuredValuePercPred == 0 ? "-" : bestPostParametersToPrint[i].MeasuredValuePercPred.ToString("N2");
                    if ((bestAndPredictedValues[i].MeasuredValue == 0 || bestPostParametersToPrint[i].MeasuredValue == 0) && isFvc)
                    {
                        rows[i].PostChg = "0.00";
                    }
                    else
                    {
                        // For example, pre 3.00 and post 3.60 give a change of 20.00; a zero on
                        // either side prints "-" for non-FVC codes.
                        rows[i].PostChg = bestAndPredictedValues[i].MeasuredValue == 0 || bestPostParametersToPrint[i].MeasuredValue == 0 ? "-" : Math.Round((bestPostParametersToPrint[i].MeasuredValue - bestAndPredictedValues[i].MeasuredValue) / bestAndPredictedValues[i].MeasuredValue * 100, 2).ToString("N2");
                    }
                }
                else
                {
                    // Without post data, the three post cells get a single space.
                    rows[i].Post = " ";
                    rows[i].PostPercPred = " ";
                    rows[i].PostChg = " ";
                }

                if (bestAndPredictedValues[i].Code == ParameterCode.PEF_Lm)
                {
                    rows[i].PredictedValue = bestAndPredictedValues[i].PredictedValue == 0 ? "-" : Math.Round(bestAndPredictedValues[i].PredictedValue, 0).ToString("N0");
                    rows[i].Pre1 = p1[i].MeasuredValue == 0 ? "-" : p1[i].MeasuredValue.ToString("N0");
                    rows[i].BestFromAllLoop = bestAndPredictedValues[i].MeasuredValue == 0 ? "-" : bestAndPredictedValues[i].MeasuredValue.ToString("N0");
                    if (p2 != null)
                    {
                        rows[i].Pre2 = p2[i].MeasuredValue == 0 ? "-" : p2[i].MeasuredValue.ToString("N0");
                    }
                    if (p3 != null)
                    {
                        rows[i].Pre3 = p3[i].MeasuredValue == 0 ? "-" : p3[i].MeasuredValue.ToString("N0");
                    }
                    // PEF_Lm post values come straight from the session's enabled, undeleted post
                    // FVC trials. The parameter named "APE" with the lowest MeasuredValue is
                    // taken, because of the ascending order and first item, and the as cast yields
                    // null if it is not a ParameterSpiro.
                    var bestPost = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).Where(t => t.PrePostTrial == PrePostTrialCode.Post).SelectMany(t => t.Parameters).Where(p => p.Name == "APE").OrderBy(p => p.MeasuredValue).FirstOrDefault() as ParameterSpiro;
                    if (bestPost != null)
                    {
                        var value = bestPost.MeasuredValue;
                        var percValue = bestPost.MeasuredValuePercPred;

                        var preValue = bestAndPredictedValues[i].MeasuredValue;
                        rows[i].Post = value == 0 ? "-" : value.ToString("N0");
                        rows[i].PostPercPred = percValue == 0 ? "-" : percValue.ToString("N2");
                        // The change is rounded to one decimal and printed with two: pre 400 and
                        // post 450 give 12.5, shown "12.50".
                        rows[i].PostChg = preValue == 0 || value == 0 ? "-" : Math.Round((value - preValue) / preValue * 100, 1).ToString("N2");
                    }
                    else
                    {
                        // When no matching post parameter exists, all three post cells show "-".
                        rows[i].Post = "-";
                        rows[i].PostPercPred = "-";
                        rows[i].PostChg = "-";
                    }
                }

                reportSpiro.AddRow(rows[i]);
            }
        }
        /// <summary>
        /// Chooses the oximetry filler by print type, and the caller must pass a report type
        /// matching that filler.
        /// </summary>
        private static void FillOxiData(Report report, Session session, PrintConfiguration printConfiguration)
        {
            switch (printConfiguration.PrintType)
            {
                case PrintType.OXI_6MWT:
                    FillOxiData6MWT(report, session, printConfiguration);
                    break;
                case PrintType.OXI_SLEEP:
                    FillOxiDataSleep(report, session, printConfiguration);
                    break;
                case PrintType.OXI_HOLTER:
                    FillOxiDataHolter(report, session, printConfiguration);
                    break;
                default:
                    // Any print type other than 6MWT, sleep or holter falls back to the generic
                    // filler.
                    FillOxiDataGeneric(report, session, printConfiguration);
                    break;
            }
        }

        private static void FillOxiDataGeneric(Report report, Session session, PrintConfiguration printConfiguration)
        {
            // The first trial must be a TrialOxi and the report a ReportOxy, or the casts throw.
            var trialOxi = (TrialOxi)session.Trials[0];
            var oxyReport = (ReportOxy)report;

            oxyReport.ShowPatientEthnicity = printConfiguration.GetOptionValue(PrintOption.ShowPatientEthnicity);
            oxyReport.ShowLastCalibrationDate = printConfiguration.GetOptionValue(PrintOption.ShowLastCalibrationDate);

            var sessionOxi = (SessionOxi)session;
            if (sessionOxi.TrialOxi != null)
            {
                // The combined chart is drawn only when the session exposes a TrialOxi.
                oxyReport.ChartSpO2bpm = WinFormOxiChartUtilityV2.GetCombinedImage(sessionOxi.TrialOxi);
            }

            oxyReport.TimeAnalized = trialOxi.Duration.ToString();

            // Only readings above zero count, and the first one anchors the three-minute baseline
            // window.
            var firstValidSpo2Point = trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FirstOrDefault(cp => cp.SpO2 > 0);
            var firstValidBpmPoint = trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FirstOrDefault(cp => cp.HeartRate > 0);

            if (firstValidSpo2Point != null)
            {
                oxyReport.SpO2mean = Math.Round(trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0).Average(cp => cp.SpO2), 1).ToString();
                // The baseline averages valid readings from the first valid timestamp to three
                // minutes later, both ends inclusive.
                oxyReport.SpO2base = Math.Round(trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).Where(cp => cp.SpO2 > 0 && cp.TimeStamp >= firstValidSpo2Point.TimeStamp && cp.TimeStamp <= firstValidSpo2Point.TimeStamp.AddMinutes(3)).Average(cp => cp.SpO2), 1).ToString();
            }
            else
            {
                // With no valid reading, Average would throw on an empty sequence, so "--" is
                // printed instead.
                oxyReport.SpO2mean = "--";
                oxyReport.SpO2base = "--";
            }

            if (firstValidBpmPoint != null)
            {
                oxyReport.BpmBase = Math.Round(trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).Where(cp => cp.HeartRate > 0 && cp.TimeStamp >= firstValidBpmPoint.TimeStamp && cp.TimeStamp <= firstValidBpmPoint.TimeStamp.AddMinutes(3)).Average(cp => cp.HeartRate), 1).ToString();
                oxyReport.BpmMean = Math.Round(trialOxi.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0).Average(cp => cp.HeartRate), 1).ToString();
            }
            else
            {
                oxyReport.BpmBase = "--";
                oxyReport.BpmMean = "--";
            }

            //BPM <40
            var t40pTimeBelowParameter = trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T40);
            // A missing parameter prints "-". Otherwise the stored value is rounded to one decimal
            // with no conversion to a percentage.
            oxyReport.BpmT40 = t40pTimeBelowParameter != null ? Math.Round(t40pTimeBelowParameter.MeasuredValue, 1).ToString() : "-";

            //BPM <120
            var t120pTimeBelowParameter = trialOxi.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T120);
            oxyReport.BpmT120 = t120pTimeBelowParameter != null ? Math.Round(t120pTimeBelowParameter.MeasuredValue, 1).ToString() : "-";
            //SpO2 <90
            var t90pTimeBelowParameter = trialOxi.Parameters.Any(p => p.Code == ParameterCode.OXI_GENERIC_T90);
            // Any checks that the parameter exists first; TrialOxiUtility.GetPercParameterValue
            // then supplies the percentage, printed with default ToString.
            oxyReport.SpO2T90perc = t90pTimeBelowParameter ? TrialOxiUtility.GetPercParameterValue(trialOxi, ParameterCode.OXI_GENERIC_T90).ToString() : "-";
            //SpO2 <89
            var t89pTimeBelowParameter = trialOxi.Parameters.Any(p => p.Code == ParameterCode.OXI_GENERIC_T89);
            oxyReport.SpO2T89perc = t89pTimeBelowParameter ? TrialOxiUtility.GetPercParameterValue(trialOxi, ParameterCode.OXI_GENERIC_T89).ToString() : "-";
            //SpO2 <88
            var t88pTimeBelowParameter = trialOxi.Parameters.Any(p => p.Code == ParameterCode.OXI_GENERIC_T88);
            // The same guard applies to the 88 threshold, so a trial lacking any of these
            // parameters still prints.
            oxyReport.SpO2T88perc = t88pTimeBelowParameter ? TrialOxiUtility.GetPercParameterValue(trialOxi, ParameterCode.OXI_GENERIC_T88).ToString() : "-";
        }
    }
}
