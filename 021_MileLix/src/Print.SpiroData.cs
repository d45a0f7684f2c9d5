/*
 * Builds the spirometry part of a report. FillMvvSpiroData picks the enabled, undeleted pre MVV
 * trials in BestOrder, renders the volume-time chart with either the best post curve or up to
 * three pre curves, and passes everything to FillSpiroData. FillSpiroData copies display options,
 * interpretation, quality grades and environment values onto the ReportSpiro, then collects the
 * best/predicted list and up to three pre-trial parameter lists, optionally filtered to a basic
 * set. It then chooses between the two row builders according to IsAllCurvesConfig. The number of
 * rows always equals the number of best/predicted parameters, and the row builders read every
 * other list at the same positions.
 */
using System;
using BradeRio;
using System.Collections.Generic;
using System.Linq;
using RenraLio;
using BradeRio.Utilities;

namespace MileLix
{
    public partial class Print
    {
        /// <summary>
        /// Fills the spiro data in the one tab print.
        /// </summary>
        /// <param name="reportSpiro">Report spiro Obj.</param>
        /// <param name="sessionSpiro">Session spiro Obj.</param>
        /// <param name="printConfiguration">Options to print the parameters.</param>
        /// <param name="chartType">Chart Type Version to show in chart</param>
        private static void FillMvvSpiroData(ReportSpiro reportSpiro, SessionSpiro sessionSpiro, PrintConfiguration printConfiguration, ChartType chartType)
        {
            // Ascending BestOrder places the main curve at index 0; every later use of mvvTrials
            // reads by position.
            var mvvTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.MVV).FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre).OrderBy(t => t.BestOrder).ToList();
            // Printing needs at least one pre MVV trial whose curve has points; otherwise a plain
            // Exception stops the whole fill.
            if (mvvTrials.Count == 0 || mvvTrials[0]?.CurvePoints?.Count == 0)
                throw new System.Exception("Cannot print MVV curve without at least one point.");

            List<ParameterSpiro> parameters = null;
            // Post parameters are gathered only when the session holds post MVV data. Otherwise
            // parameters stays null, which FillSpiroData treats as no post column.
            if (sessionSpiro.IsPost(TrialTypeCode.MVV))
                parameters = GetParameterToPrint(sessionSpiro.SpirometryDetails.BestPostValues.ConvertAll(p => (Parameter)p), printConfiguration.ParametersCodeToPrintOrdered).ConvertAll(p => (ParameterSpiro)p);

            if (parameters != null && parameters.Count > 0)
            {
                // The post curve comes from the first post MVV trial by BestOrder.
                // ElementAtOrDefault yields null on an empty list, so the chart then gets no post
                // curve instead of an exception.
                var curvePost = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.MVV).ConvertAll(t => t).FindAll(t => t.PrePostTrial == PrePostTrialCode.Post).OrderBy(t => t.BestOrder).ElementAtOrDefault(0)?.CurvePoints;

                // With post data, the chart overlays the best pre curve and the best post curve,
                // and only this branch passes true as the last argument.
                reportSpiro.ChartVolumeTime = WinFormSpiroChartUtility.GetImage(chartType, mvvTrials[0].CurvePoints, curvePost, null, 0, 0, 0, 0, 0, 0, 0, 0, 0, true);
            }
            else
            {
                // When ShowOnlyBestCurve is set, only the best pre curve is drawn.
                if (printConfiguration.GetOptionValue(PrintOption.ShowOnlyBestCurve))
                    reportSpiro.ChartVolumeTime = WinFormSpiroChartUtility.GetImage(chartType, mvvTrials[0].CurvePoints, null, null, 0, 0, 0, 0, 0, 0, 0, 0, 0, false);
                else
                    reportSpiro.ChartVolumeTime = WinFormSpiroChartUtility.GetImage(chartType, mvvTrials[0].CurvePoints, mvvTrials.ElementAtOrDefault(1)?.CurvePoints, mvvTrials.ElementAtOrDefault(2)?.CurvePoints, 0, 0, 0, 0, 0, 0, 0, 0, 0, false);
            }

            // No post trial list is passed here, so spiroTrialsPost is null and IsAllCurvesConfig
            // returns false: MVV always uses the normal row layout.
            FillSpiroData(reportSpiro, sessionSpiro, mvvTrials, printConfiguration, parameters);
        }


        /// <summary>
        /// Fills the spirometry data in the report.
        /// </summary>
        /// <param name="reportSpiro">Report Spiro.</param>
        /// <param name="sessionSpiro">Session Spiro.</param>
        /// <param name="spiroTrials">Trials to print.</param>
        /// <param name="printConfiguration">Options to print the parameters.</param>
        /// <param name="bestPostParametersToPrint">Best Post Parameters</param>
        /// <param name="spiroTrialsPost">trials Post.</param>
        private static void FillSpiroData(ReportSpiro reportSpiro, SessionSpiro sessionSpiro, List<TrialSpiro> spiroTrials, PrintConfiguration printConfiguration, List<ParameterSpiro> bestPostParametersToPrint, List<TrialSpiro> spiroTrialsPost = null)
        {
            reportSpiro.ShowInterpretation = printConfiguration.GetOptionValue(PrintOption.ShowInterpretation);
            reportSpiro.ShowTestQualityGrade = printConfiguration.GetOptionValue(PrintOption.ShowTestQualityGrade);
            reportSpiro.ShowZscore = printConfiguration.GetOptionValue(PrintOption.ShowZscore);
            reportSpiro.ShowPatientEthnicity = printConfiguration.GetOptionValue(PrintOption.ShowPatientEthnicity);
            reportSpiro.ShowLastCalibrationDate = printConfiguration.GetOptionValue(PrintOption.ShowLastCalibrationDate);
            // The count of trials flagged IsAcceptable is stored as text, for example "2" when two
            // of three pass.
            reportSpiro.AccetableTrials = spiroTrials.Count(t => t.IsAcceptable).ToString();
            reportSpiro.Interpretation = sessionSpiro.SpirometryDetails.GetInterpretation();

            // Single throws unless the trials contain exactly one distinct TrialType, so the list
            // must be non-empty and must not mix test types.
            var trialType = spiroTrials.Select(t => t.TrialType).Distinct().Single();
            var showOnlyBestCurve = printConfiguration.GetOptionValue(PrintOption.ShowOnlyBestCurve);
            var allCurveConfig = IsAllCurvesConfig(trialType, showOnlyBestCurve, printConfiguration, spiroTrialsPost);
            reportSpiro.AllCurvesConfig = allCurveConfig;
            // Device fields are copied only when the first trial has a device. The calibration
            // flag becomes true if any trial's device needs the additional calibration info.
            if (spiroTrials.First().Device != null)
            {
                reportSpiro.DeviceAtsStandard = spiroTrials.First().Device.AtsStandardSupported;
                reportSpiro.CalibrationInfoWithPressureTemperatureHumidity = spiroTrials.Exists(t => NeedToManageAdditionalCalibrationInfo(t.Device));
            }

            if (sessionSpiro.IsPost(trialType))
            {
                // Bronchodilation analysis and the bronchodilator description are filled only for
                // sessions with post data of this trial type.
                reportSpiro.BronchoDilatationAnalysis = sessionSpiro.SpirometryDetails.BronchoDilatationAnalysis.ToCustomString();
                reportSpiro.BronchoDilator = sessionSpiro.GetPostBronchoDilatator(trialType)?.Description;
            }

            if (sessionSpiro.Warnings.Count > 0)
            {
                // Each warning is appended to the interpretation on its own line, in the order of
                // sessionSpiro.Warnings.
                foreach (var warning in sessionSpiro.Warnings)
                    reportSpiro.Interpretation += ("\n" + warning.ToCustomString());
            }

            // Positions other than these three leave reportSpiro.Position unchanged.
            switch (sessionSpiro.PatientDetails.Position)
            {
                case PatientPosition.Sitting:
                    reportSpiro.Position = PatientPosition.Sitting.ToCustomString();
                    break;
                case PatientPosition.Standing:
                    reportSpiro.Position = PatientPosition.Standing.ToCustomString();
                    break;
                case PatientPosition.Supine:
                    reportSpiro.Position = PatientPosition.Supine.ToCustomString();
                    break;
            }

            // N0 prints pressure with no decimals, so 759.6 becomes 760.
            reportSpiro.Pressure = sessionSpiro.BarometricPressureMmhg.ToString("N0");

            reportSpiro.InterpretationTrafficLightPosition = (int)sessionSpiro.SpirometryDetails.InterpretationTrafficLightPosition();
            reportSpiro.Predicted = sessionSpiro.SpirometryDetails.PrimaryPredictedProvider.ToCustomString();

            reportSpiro.SecondPredicted = sessionSpiro.SpirometryDetails.SecondaryPredictedProvider.ToString().ToStringPredicted(true);

            // Se actualizan los criterios de la prueba.
            reportSpiro.QualityControlGradePRE = sessionSpiro.SpirometryDetails.ATS2005QualityControlGradePRE.ToString();
            // These fields copy the grades from SpirometryDetails as text via ToString, for both
            // the pre and post phases.
            reportSpiro.QualityControlGradePOST = sessionSpiro.SpirometryDetails.ATS2005QualityControlGradePOST.ToString();
            reportSpiro.FvcQualityControlGradePRE = sessionSpiro.SpirometryDetails.FvcQualityControlGrade.ToString();
            reportSpiro.FvcQualityControlGradePOST = sessionSpiro.SpirometryDetails.FvcQualityControlGradePOST.ToString();
            reportSpiro.Fev1QualityControlGradePRE = sessionSpiro.SpirometryDetails.Fev1QualityControlGrade.ToString();
            reportSpiro.Fev1QualityControlGradePOST = sessionSpiro.SpirometryDetails.Fev1QualityControlGradePOST.ToString();

            // Repeatability values are read through .Value only for the ATS 2019 repeatability
            // print type. Each nullable must then hold a value, or InvalidOperationException is
            // thrown.
            if (printConfiguration.PrintType == PrintType.ATS_2019_REPEATABILITY)
            {
                reportSpiro.FvcPreRepeatability = sessionSpiro.SpirometryDetails.FvcPreRepeatability.Value;
                reportSpiro.Fev1PreRepeatability = sessionSpiro.SpirometryDetails.Fev1PreRepeatability.Value;
                reportSpiro.VcPreRepeatability = sessionSpiro.SpirometryDetails.VcPreRepeatability.Value;
                reportSpiro.PefPreRepeatability = sessionSpiro.SpirometryDetails.PefPreRepeatability.Value;
                reportSpiro.FvcPostRepeatability = sessionSpiro.SpirometryDetails.FvcPostRepeatability.Value;
                reportSpiro.Fev1PostRepeatability = sessionSpiro.SpirometryDetails.Fev1PostRepeatability.Value;
                reportSpiro.VcPostRepeatability = sessionSpiro.SpirometryDetails.VcPostRepeatability.Value;
                reportSpiro.PefPostRepeatability = sessionSpiro.SpirometryDetails.PefPostRepeatability.Value;
            }

            // Se actualizan los datos de la primera columna de la tabla.
            reportSpiro.TempCelsius = spiroTrials[0].TempCelsius.ToString();
            // Temperature and BTPS come from the first trial only.
            reportSpiro.TempFahrenheit = spiroTrials[0].TempFahrenheit.ToString();
            reportSpiro.Btps = spiroTrials[0].Btps.ToString();

            // Every list is built from the same ordered code list, because the row builders read
            // p1[i], p2[i] and p3[i] alongside bestAndPredictedParameters[i].
            var trialParameters1 = GetParameterToPrint(spiroTrials[0].Parameters, printConfiguration.ParametersCodeToPrintOrdered).ConvertAll(p => (ParameterSpiro)p);
            var bestAndPredictedParameters = GetParameterToPrint(sessionSpiro.SpirometryDetails.BestAndPredictedValues.ConvertAll(p => (Parameter)p), printConfiguration.ParametersCodeToPrintOrdered).ConvertAll(p => (ParameterSpiro)p);
            // The second and third trial columns are null when fewer trials exist, and the row
            // builders then print a blank for them.
            var trialParameters2 = spiroTrials.Count > 1 ? GetParameterToPrint(spiroTrials[1].Parameters, printConfiguration.ParametersCodeToPrintOrdered).ConvertAll(p => (ParameterSpiro)p) : null;
            var trialParameters3 = spiroTrials.Count > 2 ? GetParameterToPrint(spiroTrials[2].Parameters, printConfiguration.ParametersCodeToPrintOrdered).ConvertAll(p => (ParameterSpiro)p) : null;

            // This is true whenever best post parameters exist, and it becomes the isPost flag of
            // the row builders.
            var postCurveParameter = bestPostParametersToPrint != null && bestPostParametersToPrint.Count > 0;

            List<List<ParameterSpiro>> trialsPostParameters = null;

            // Post trial lists are built only in all-curves mode and are capped at three, so five
            // post trials give three lists.
            if (allCurveConfig && spiroTrialsPost != null && spiroTrialsPost.Count > 0)
            {
                trialsPostParameters = new List<List<ParameterSpiro>>();
                var maxBestsCurvesToAdd = Math.Min(spiroTrialsPost.Count, 3);

                for (var i = 0; i < maxBestsCurvesToAdd; i++)
                    trialsPostParameters.Add(GetParameterToPrint(spiroTrialsPost[i].Parameters, printConfiguration.ParametersCodeToPrintOrdered).ConvertAll(p => (ParameterSpiro)p));
            }

            // The basic-set filter keeps only nine codes and is applied to every list, so indexes
            // in the row builders still line up across lists.
            if (printConfiguration.ShowOnlyCalculatedParameters)
            {
                // Filtrar parámetros presentes en la condición
                var basicParameters = new List<ParameterCode>() { ParameterCode.FVC, ParameterCode.VC, ParameterCode.FEV1, ParameterCode.PEF, ParameterCode.FEF2575, ParameterCode.FEV1FVC, ParameterCode.FET, ParameterCode.FEV05, ParameterCode.FIVC };
                trialParameters1 = trialParameters1.Where(p => basicParameters.Contains(p.Code)).ToList();
                if (trialParameters2 != null)
                    trialParameters2 = trialParameters2.Where(p => basicParameters.Contains(p.Code)).ToList();
                if (trialParameters3 != null)
                    trialParameters3 = trialParameters3.Where(p => basicParameters.Contains(p.Code)).ToList();
                bestAndPredictedParameters = bestAndPredictedParameters.Where(p => basicParameters.Contains(p.Code)).ToList();
                // In all-curves mode, IsAllCurvesConfig already required non-empty post trials, so
                // trialsPostParameters was built above and is not null.
                if (allCurveConfig)
                {
                    for (int i = 0; i < trialsPostParameters.Count; i++)
                        trialsPostParameters[i] = trialsPostParameters[i].Where(p => basicParameters.Contains(p.Code)).ToList();
                }
                else if (bestPostParametersToPrint != null)
                {
                    bestPostParametersToPrint = bestPostParametersToPrint.Where(p => basicParameters.Contains(p.Code)).ToList();
                }
            }


            // One empty row is created for each best/predicted parameter before a builder fills
            // them.
            var reportSpiroRows = new ReportSpiroRow[bestAndPredictedParameters.Count];
            for (var i = 0; i < bestAndPredictedParameters.Count; i++)
                reportSpiroRows[i] = new ReportSpiroRow();

            // All-curves mode shows up to three post trials per row; the normal mode shows a
            // single best post value.
            if (allCurveConfig)
                CreateReportSpiroRowsThreeBestsCurvesConfig(reportSpiroRows, bestAndPredictedParameters, trialParameters1, trialParameters2, trialParameters3, bestPostParametersToPrint, sessionSpiro, reportSpiro, postCurveParameter, printConfiguration, trialsPostParameters);
            else
                CreateReportSpiroRowsNormalConfig(reportSpiroRows, bestAndPredictedParameters, trialParameters1, trialParameters2, trialParameters3, bestPostParametersToPrint, sessionSpiro, reportSpiro, postCurveParameter, printConfiguration);
        }
        /// <summary>
        /// Checks for the all curves configuration
        /// </summary>
        /// <param name="trialType">Trial type code</param>
        /// <param name="showOnlyBestCurve">Option to show only the best curve</param>
        /// <param name="printConfiguration">Option to segment and show the best curves</param>
        /// <param name="spiroTrialsPost">Post trials list of spirometry</param>
        /// <returns>True if some post tests pass the conditions</returns>
        private static bool IsAllCurvesConfig(TrialTypeCode trialType, bool showOnlyBestCurve, PrintConfiguration printConfiguration, List<TrialSpiro> spiroTrialsPost)
        {
            // Only FVC tests without the best-curve-only option can qualify. The print type must
            // then be the one-tab A4 export or the print without score grid, and at least one post
            // trial must exist; every other combination returns false.
            if (trialType == TrialTypeCode.FVC && !showOnlyBestCurve)
            {
                var segmentedPrintTypeConditions = printConfiguration.PrintType == PrintType.EXPORT_ONE_TAB_REPORT_A4
                                                   || printConfiguration.PrintType == PrintType.PRINT_WITHOUT_SCORE_GRID;
                if (segmentedPrintTypeConditions && spiroTrialsPost is not null)
                    return spiroTrialsPost.Count > 0;
            }

            return false;
        }
    }
}
