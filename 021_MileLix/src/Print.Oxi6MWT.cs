/*
 * Fills a ReportOxy6MWT for the six-minute walk test from the first trial of an oximetry session.
 * Chart images come first. Next come SpO2 and heart-rate averages, split into walk and baseline
 * phases and taken straight from the curve points. Last come the walk-phase figures from the trial
 * that WalkTestAnalysis.Get6MwtParams builds. Time values are formatted with SecondsToDate and
 * Borg scores with getBorgValue and GetCHG from the other Print part; most numbers are rounded to
 * one decimal in the current culture.
 */
using System;
using System.Linq;
using BradeRio;
using PdfSharp.Pdf;
using RenraLio;
using System.Drawing.Imaging;

namespace MileLix
{
    public partial class Print
    {
        /// <summary>
        /// Casts the session, its first trial and the report without checks, so only an oximetry
        /// session with a ReportOxy6MWT may be passed. Every Parameters.Find below needs its code
        /// present, because MeasuredValue is read directly from the result.
        /// </summary>
        private static void FillOxiData6MWT(Report report, Session session, PrintConfiguration printConfiguration)
        {
            TrialOxi trial = (TrialOxi)session.Trials[0];
            ReportOxy6MWT rep = (ReportOxy6MWT)report;
            rep.ShowPatientEthnicity = printConfiguration.GetOptionValue(PrintOption.ShowPatientEthnicity);
            rep.ShowLastCalibrationDate = printConfiguration.GetOptionValue(PrintOption.ShowLastCalibrationDate);
            SessionOxi sessionOxi = (SessionOxi)session;
            // The combined SpO2 and heart-rate chart is built only when TrialOxi is set; the
            // position and Vmu charts are always requested.
            if (sessionOxi.TrialOxi != null)
            {
                rep.ChartSpO2bpm = WinFormOxiChartUtilityV2.GetCombinedImage(sessionOxi.TrialOxi);
            }
            rep.ChartPosition = WinFormChartUtility.GetImage(ChartType.OXY_Position, session);
            rep.ChartVmu = WinFormChartUtility.GetImage(ChartType.OXY_Vmu, session);
            rep.TimeAnalized = trial.AnalysisTime.ToString();
            // Points with SpO2 of zero count as no reading. The walk-phase average becomes
            // SpO2mean and the baseline-phase average becomes SpO2base. A phase with no valid
            // point prints dashes, and so does a curve with none at all.
            if (trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0).Count > 0)
            {
                if (trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0 && cp.PhaseType == PhaseType.Walk).Count > 0)
                {
                    rep.SpO2mean = Math.Round(trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0 && cp.PhaseType == PhaseType.Walk).Average(cp => cp.SpO2), 1).ToString();
                }
                else
                {
                    rep.SpO2mean = "--";
                }
                if (trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0 && cp.PhaseType == PhaseType.Baseline).Count > 0)
                {
                    rep.SpO2base = Math.Round(trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0 && cp.PhaseType == PhaseType.Baseline).Average(cp => cp.SpO2), 1).ToString();
                }
                else
                {
                    rep.SpO2base = "--";
                }
            }
            else
            {
                rep.SpO2mean = "--";
                rep.SpO2base = "--";
            }

            // Heart rate follows the same rules: the walk phase gives BpmMean, the baseline phase
            // gives BpmBase, and zero readings are skipped.
            if (trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0).Count > 0)
            {

                if (trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0 && cp.PhaseType == PhaseType.Walk).Count > 0)
                {
                    rep.BpmMean = Math.Round(trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0 && cp.PhaseType == PhaseType.Walk).Average(cp => cp.HeartRate), 1).ToString();
                }
                else
                {
                    rep.BpmMean = "--";
                }
                if (trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0 && cp.PhaseType == PhaseType.Baseline).Count > 0)
                {
                    rep.BpmBase = Math.Round(trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0 && cp.PhaseType == PhaseType.Baseline).Average(cp => cp.HeartRate), 1).ToString();
                }
                else
                {
                    rep.BpmBase = "--";
                }
            }
            else
            {
                rep.BpmBase = "--";
                rep.BpmMean = "--";
            }

            ObreVan.WalkTestAnalysis walkTestAnalysis = new ObreVan.WalkTestAnalysis();
            walkTestAnalysis.WalkTestPredictedDistanceMeters(session.Patient, trial.DateAndTime, trial.Distance);
            // Returns a trial whose Parameters hold the walk-test figures read below, computed
            // from the trial, its time step and the patient's height and weight.
            TrialOxi walkTestTrial = walkTestAnalysis.Get6MwtParams(trial, trial.TimeStep_sec, trial.Session.Patient.Height, trial.Session.Patient.Weight);
            double walkTime = walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_TIME).MeasuredValue;

            // A zero walk time is replaced by one second so that the percentages below divide by a
            // nonzero number; in that case they show the raw seconds times 100.
            if (walkTime == 0)
            {
                walkTime = 1;
            }
            rep.BpmT40 = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T40).MeasuredValue, 1).ToString();
            rep.BpmT120 = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T120).MeasuredValue, 1).ToString();
            // Time below an SpO2 level as a share of walk time, e.g. 90 s of a 360 s walk gives
            // 25.0.
            rep.SpO2T90perc = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T90).MeasuredValue * 100 / walkTime, 1).ToString();
            rep.SpO2T89perc = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T89).MeasuredValue * 100 / walkTime, 1).ToString();

            rep.SpO2T88perc = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T88).MeasuredValue * 100 / walkTime, 1).ToString();

            rep.Spo2End = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_WALK_SPO2_END).MeasuredValue, 1).ToString();
            rep.Spo2Min = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_SPO2MIN).MeasuredValue, 1).ToString();
            rep.Spo2Max = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_SPO2MAX).MeasuredValue, 1).ToString();
            rep.Spo2T90Time = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T90).MeasuredValue);
            rep.Spo2T89Time = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T89).MeasuredValue);
            rep.Spo2T88Time = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T88).MeasuredValue);
            rep.Spo2T2Time = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_T2_TIMESEC).MeasuredValue);
            // The T2 and T4 percentages come ready-made from the analysis and are not divided by
            // walk time.
            rep.Spo2T2Perc = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_T2_PERCENT).MeasuredValue, 1).ToString();
            rep.Spo2T4Time = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_T4_TIMESEC).MeasuredValue);
            rep.Spo2T4Perc = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_T4_PERCENT).MeasuredValue, 1).ToString();

            rep.BpmEnd = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_WALK_BPM_END).MeasuredValue, 1).ToString();
            rep.BpmMin = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_HRMIN).MeasuredValue, 1).ToString();
            rep.BpmMax = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_HRMAX).MeasuredValue, 1).ToString();
            rep.BpmT40 = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T40).MeasuredValue, 1).ToString();
            rep.BpmT120 = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_T120).MeasuredValue, 1).ToString();

            // Bradycardia and tachycardia seconds become a share of walk time here, and hh:mm:ss
            // text just below.
            rep.BradycardiaPerc = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_BRADY_TIME_SECONDS).MeasuredValue * 100 / walkTime, 1).ToString();
            rep.TachycardiaPerc = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_TACHY_TIME_SECONDS).MeasuredValue * 100 / walkTime, 1).ToString();

            rep.BradycardiaTime = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_BRADY_TIME_SECONDS).MeasuredValue);
            rep.TachycardiaTime = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_TACHY_TIME_SECONDS).MeasuredValue);

            // Event counts are printed without rounding.
            rep.BradycardiaEvents = walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_BRADYCARDIAEVENTS).MeasuredValue.ToString();
            rep.TachycardiaEvents = walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_TACHYCARDIAEVENTS).MeasuredValue.ToString();
            // The Vmu figure is read from the original trial, not from the walk-test trial.
            rep.Vmu = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_VMU).MeasuredValue, 1).ToString();
            rep.Steps = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_WALK_STEPS).MeasuredValue, 1).ToString();
            rep.Distance = trial.Distance.ToString();
            rep.DistancePredicted = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_DISTANCE_PREDICTED).MeasuredValue, 1).ToString();
            // Distance as a percentage of the predicted value, e.g. 420 m against 500 m predicted
            // gives 84.0. DistancePredictedMinPerc does the same against the predicted lower
            // limit.
            rep.DistancePredictedPerc = Math.Round(trial.Distance * 100 / walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_DISTANCE_PREDICTED).MeasuredValue, 1).ToString();
            rep.DistancePredictedMin = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN).MeasuredValue, 1).ToString();
            rep.DistancePredictedMinPerc = Math.Round(trial.Distance * 100 / walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN).MeasuredValue, 1).ToString();
            // The AUC parameter is divided by the walked distance.
            rep.Auc = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_AUC).MeasuredValue / trial.Distance, 1).ToString();
            rep.O2Gap = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_O2GAP).MeasuredValue, 1).ToString();
            // The stored oxygen value is divided by 10 and printed with two decimals.
            rep.Oxygen = (trial.Oxygen / 10).ToString("F2");
            // Dyspnea and fatigue Borg scores are stored in tenths, and each CHG figure is end
            // minus start.
            rep.DyspneaStart = getBorgValue(trial.DyspneaStart);
            rep.DyspneaEnd = getBorgValue(trial.DyspneaEnd);
            rep.DyspneaCHG = GetCHG(trial.DyspneaStart, trial.DyspneaEnd);
            rep.FatigueStart = getBorgValue(trial.FatigueStart);
            rep.FatigueEnd = getBorgValue(trial.FatigueEnd);
            rep.FatigueCHG = GetCHG(trial.FatigueStart, trial.FatigueEnd);
            rep.WalkTime = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_TIME).MeasuredValue);
            rep.RestTime = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_BASELINE_TIME).MeasuredValue);
            rep.PostWalkTime = SecondsToDate((int)walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_POSTWALK_TIME).MeasuredValue);

            // The MAX and MIN blood pressure values are joined with a dot, e.g. 120 and 80 give
            // "120.80".
            rep.BloodPressStart = trial.BloodPress_MAX_ini.ToString() + "." + trial.BloodPress_MIN_ini.ToString();
            rep.BloodPressEnd = trial.BloodPress_MAX_end.ToString() + "." + trial.BloodPress_MIN_end.ToString();
            rep.SpO2DeltaIndex = Math.Round(walkTestTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_6WT_WALK_DELTAINDEX).MeasuredValue, 1).ToString();
        }
    }
}
