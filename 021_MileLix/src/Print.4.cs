using System;
using System.Linq;
using BradeRio;
using ValneviaPdf;
using ValneviaPdf.Reports;
using ValneviaPdf.WebPrint;
using ValneviaDataUtils;
using MileLix.Utils;
using System.Web;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfiumViewer;
using RenraLio;
using System.Security.Cryptography.Xml;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using RenraLio.Charts;
using System.Drawing.Imaging;

namespace MileLix
{
    public partial class Print
    {
        private static void FillOxiData6MWT(Report report, Session session, PrintConfiguration printConfiguration)
        {
            TrialOxi trial = (TrialOxi)session.Trials[0];
            ReportOxy6MWT rep = (ReportOxy6MWT)report;
            rep.ShowPatientEthnicity = printConfiguration.GetOptionValue(PrintOption.PATIENT_ETHNICITY);
            rep.ShowLastCalibrationDate = printConfiguration.GetOptionValue(PrintOption.CALIBRATION_DATE);
            SessionOxi ses = (SessionOxi)session;
            if (ses.TrialOxi != null)
            {
                rep.ChartSpO2bpm = WinFormOxiChartUtilityV2.GetCombinedImage(ses.TrialOxi);
            }
            rep.ChartPosition = WinFormChartUtility.GetImage(ChartType.POSICION_REPOSO_6MWT, session);
            rep.ChartVmu = WinFormChartUtility.GetImage(ChartType.VELOCITY, session);
            rep.TimeAnalized = trial.AnalysisTime.ToString();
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
                if (trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0 && cp.PhaseType == PhaseType.Start).Count > 0)
                {
                    rep.SpO2base = Math.Round(trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.SpO2 > 0 && cp.PhaseType == PhaseType.Start).Average(cp => cp.SpO2), 1).ToString();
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
                if (trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0 && cp.PhaseType == PhaseType.Start).Count > 0)
                {
                    rep.BpmBase = Math.Round(trial.CurvePoints.ConvertAll<CurvePointOxi>(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0 && cp.PhaseType == PhaseType.Start).Average(cp => cp.HeartRate), 1).ToString();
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

            ObreVan.WalkTestAnalysis aan = new ObreVan.WalkTestAnalysis();
            aan.WalkTestPredictedDistanceMeters(session.Patient, trial.DateAndTime, trial.Distance);
            TrialOxi oxiAn = aan.Get6MwtParams(trial, trial.TimeStep_sec, trial.Session.Patient.Height, trial.Session.Patient.Weight);
            double walkTime = oxiAn.Parameters.Find(p => p.Code == ParameterCode.TIEMPO_CAMINAR_ANALIZADO).MeasuredValue;

            if (walkTime == 0)
            {
                walkTime = 1;
            }
            rep.BpmT40 = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.BPM_T40).MeasuredValue, 1).ToString();
            rep.BpmT120 = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.BPM_T120).MeasuredValue, 1).ToString();
            rep.SpO2T90perc = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T90).MeasuredValue * 100 / walkTime, 1).ToString();
            rep.SpO2T89perc = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T89).MeasuredValue * 100 / walkTime, 1).ToString();

            rep.SpO2T88perc = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T88).MeasuredValue * 100 / walkTime, 1).ToString();

            rep.Spo2End = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2END).MeasuredValue, 1).ToString();
            rep.Spo2Min = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2MIN).MeasuredValue, 1).ToString();
            rep.Spo2Max = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2MAX).MeasuredValue, 1).ToString();
            rep.Spo2T90Time = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T90).MeasuredValue);
            rep.Spo2T89Time = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T89).MeasuredValue);
            rep.Spo2T88Time = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T88).MeasuredValue);
            rep.Spo2T2Time = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T2).MeasuredValue);
            rep.Spo2T2Perc = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T2PERC).MeasuredValue, 1).ToString();
            rep.Spo2T4Time = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T4).MeasuredValue);
            rep.Spo2T4Perc = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2T4PERC).MeasuredValue, 1).ToString();

            rep.BpmEnd = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.BPM_FIN).MeasuredValue, 1).ToString();
            rep.BpmMin = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.BPM_MIN).MeasuredValue, 1).ToString();
            rep.BpmMax = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.BPM_MAX).MeasuredValue, 1).ToString();
            rep.BpmT40 = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.BPM_T40).MeasuredValue, 1).ToString();
            rep.BpmT120 = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.BPM_T120).MeasuredValue, 1).ToString();

            rep.BradycardiaPerc = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.BRADYCARDIA_EV_SEGUNDOS).MeasuredValue * 100 / walkTime, 1).ToString();
            rep.TachycardiaPerc = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.TACHYCARDIA_EV_SEGUNDOS).MeasuredValue * 100 / walkTime, 1).ToString();

            rep.BradycardiaTime = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.BRADYCARDIA_EV_SEGUNDOS).MeasuredValue);
            rep.TachycardiaTime = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.TACHYCARDIA_EV_SEGUNDOS).MeasuredValue);

            rep.BradycardiaEvents = oxiAn.Parameters.Find(p => p.Code == ParameterCode.BRADYCARDIA_EV_CANTIDAD).MeasuredValue.ToString();
            rep.TachycardiaEvents = oxiAn.Parameters.Find(p => p.Code == ParameterCode.TACHYCARDIA_EV_CANTIDAD).MeasuredValue.ToString();
            rep.Vmu = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.VELOCIDAD_MEDIA).MeasuredValue, 1).ToString();
            rep.Steps = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.PASOS).MeasuredValue, 1).ToString();
            rep.Distance = trial.Distance.ToString();
            rep.DistancePredicted = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.DISTANCIA_PREDICHA).MeasuredValue, 1).ToString();
            rep.DistancePredictedPerc = Math.Round(trial.Distance * 100 / oxiAn.Parameters.Find(p => p.Code == ParameterCode.DISTANCIA_PREDICHA).MeasuredValue, 1).ToString();
            rep.DistancePredictedMin = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.DISTANCIA_PREDICHA_MINIMA).MeasuredValue, 1).ToString();
            rep.DistancePredictedMinPerc = Math.Round(trial.Distance * 100 / oxiAn.Parameters.Find(p => p.Code == ParameterCode.DISTANCIA_PREDICHA_MINIMA).MeasuredValue, 1).ToString();
            rep.Auc = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.AUC).MeasuredValue / trial.Distance, 1).ToString();
            rep.O2Gap = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.O2GAP).MeasuredValue, 1).ToString();
            rep.Oxygen = (trial.Oxygen / 10).ToString("F2");
            rep.DyspneaStart = getBorgValue(trial.DyspneaStart);
            rep.DyspneaEnd = getBorgValue(trial.DyspneaEnd);
            rep.DyspneaCHG = GetCHG(trial.DyspneaStart, trial.DyspneaEnd);
            rep.FatigueStart = getBorgValue(trial.FatigueStart);
            rep.FatigueEnd = getBorgValue(trial.FatigueEnd);
            rep.FatigueCHG = GetCHG(trial.FatigueStart, trial.FatigueEnd);
            rep.WalkTime = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.TIEMPO_CAMINAR_ANALIZADO).MeasuredValue);
            rep.RestTime = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.TIEMPO_DESCANSO).MeasuredValue);
            rep.PostWalkTime = SecondsToDate((int)oxiAn.Parameters.Find(p => p.Code == ParameterCode.TIEMPO_POST_CAMINAR).MeasuredValue);

            rep.BloodPressStart = trial.BloodPress_MAX_ini.ToString() + "." + trial.BloodPress_MIN_ini.ToString();
            rep.BloodPressEnd = trial.BloodPress_MAX_end.ToString() + "." + trial.BloodPress_MIN_end.ToString();
            rep.SpO2DeltaIndex = Math.Round(oxiAn.Parameters.Find(p => p.Code == ParameterCode.SPO2_DI).MeasuredValue, 1).ToString();
        }
    }
}
