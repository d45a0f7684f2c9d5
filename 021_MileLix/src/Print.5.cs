using RenraLio;
using BradeRio;
using BradeRio.ManagersInterface;
using BelvaDex;
using SymeTro;
using PdfSharp.Pdf;
using System;
using System.Linq;

namespace MileLix
{
	public partial class Print
	{
		private static void FillOxiDataSleep(Report report, Session session, PrintConfiguration printConfiguration)
		{
			TrialOxi trial = (TrialOxi)session.Trials[0];
			ReportOxySleep rep = (ReportOxySleep)report;

			rep.ShowPatientEthnicity = printConfiguration.GetOptionValue(PrintOption.PatientDetail_Ethnicity);
			rep.ShowLastCalibrationDate = printConfiguration.GetOptionValue(PrintOption.OxiCurve_LastCalibration);

			SessionOxi sessionOxi = (SessionOxi)session;

			if(sessionOxi.TrialOxi != null)
			{
				rep.ChartSpO2bpm = WinFormOxiChartUtilityV2.GetCombinedImage(sessionOxi.TrialOxi);
			}

			rep.ChartPosition = WinFormChartUtility.GetImage(ChartType.OxyPosition, session);
			rep.ChartVmu = WinFormChartUtility.GetImage(ChartType.OxyVmu, session);

			rep.TimeAnalized = trial.Duration.ToString();

			CurvePointOxi firstValidSpo2Point = trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FirstOrDefault(cp => cp.SpO2 > 0);
			CurvePointOxi firstValidBpmPoint = trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FirstOrDefault(cp => cp.HeartRate > 0);

			if(firstValidSpo2Point != null)
			{
				rep.Spo2mean = Math.Round(trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FindAll(cp =>cp.SpO2> 0).Average(cp => cp.SpO2),1).ToString();
				rep.Spo2base = Math.Round(trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).Where(cp => cp.SpO2 >0 && cp.TimeStamp >= firstValidSpo2Point.TimeStamp && cp.TimeStamp <= firstValidSpo2Point.TimeStamp.AddMinutes(3)).Average(cp => cp.SpO2),1).ToString();
			}
			else
			{
				rep.Spo2mean = "--";
				rep.Spo2base = "--";
			}
			

			if(firstValidBpmPoint != null)
			{
				rep.BpmBase = Math.Round((double)trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).Where(cp => cp.HeartRate > 0 && cp.TimeStamp >= firstValidBpmPoint.TimeStamp && cp.TimeStamp <= firstValidBpmPoint.TimeStamp.AddMinutes(3)).Average(cp => cp.HeartRate), 1).ToString();
				rep.BpmMean = Math.Round((double)trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0).Average(cp => cp.HeartRate), 1).ToString();
			}
			else
			{
				rep.BpmBase = "--";
				rep.BpmMean = "--";
			}

			rep.BpmT40 = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_above_40_bpm).MeasuredValue,1).ToString();
			rep.BpmT120 = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_above_120_bpm).MeasuredValue,1).ToString();

			TrialOxi spo2ResultTrial = new SleepOximetry().SleepOximetryAnalisys(trial);

			TrialOxi bpmResultTrial =  new SleepHr().SleepHrAnalisys(trial);

			rep.Spo2Min = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_spo2_min).MeasuredValue, 1).ToString();
			rep.Spo2Max = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_spo2_max).MeasuredValue, 1).ToString();
			rep.Spo2T90Time = SecondsToDate((int)trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_time_below_90).MeasuredValue);
			rep.Spo2T90perc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_time_below_90).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.Spo2T89Time = SecondsToDate((int)trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_time_below_89).MeasuredValue);
			rep.Spo2T89perc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_time_below_89).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.Spo2T88Time = SecondsToDate((int)trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_time_below_88).MeasuredValue);
			rep.Spo2T88perc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_time_below_88).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.Spo2T2Perc = "0";
			rep.Spo2T4Perc = "0";
			rep.BpmBase = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_bpm_base).MeasuredValue,1).ToString();
			rep.BpmMean = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_bpm_mean).MeasuredValue,1).ToString();
			rep.BpmMin = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_bpm_min).MeasuredValue, 1).ToString();
			rep.BpmMax = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_bpm_max).MeasuredValue,1).ToString();
			rep.BpmT40 = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_time_above_40_bpm).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.BpmT120 = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_cumulative_time_above_120_bpm).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.BradycardiaPerc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_bpm_cumulative_time_below_45bpm).MeasuredValue, 1).ToString();
			rep.TachycardiaPerc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_bpm_cumulative_time_above_110bpm).MeasuredValue, 1).ToString();
			rep.TotalDesaturationEvents = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_odi).MeasuredValue, 1).ToString();
			rep.Spo2odiIndex = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_odi_index).MeasuredValue, 1).ToString();
			Parameter parameter = spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_odi_supine);
			rep.Spo2odiSupine = GetParameterValueString(parameter);

			parameter = spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_odi_non_supine);
			rep.Spo2odiNonSupine = GetParameterValueString(parameter);
			rep.Spo2meanDesaturationDuration = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_mean_desaturation_duration).MeasuredValue, 1).ToString();
			rep.DesaturationPeak = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_desaturation_peak).MeasuredValue, 1).ToString();
			parameter = spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_mean_desaturation);
			rep.MeanDesaturation = GetParameterValueString(parameter);
			rep.MaxDurationDesaturation = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_max_duration_desaturation).MeasuredValue, 1).ToString();
			rep.Spo2nod89 = SecondsToDate((int)spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_consolidated_event_time_below_89).MeasuredValue);
			rep.Spo2nod90 = SecondsToDate((int)spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_consolidated_event_time_below_90).MeasuredValue);

			rep.Spo2nod4 = SecondsToDate((int)spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_desaturation_above_4).MeasuredValue);

			rep.DeltaIndex = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode._sleep_delta_index).MeasuredValue, 1).ToString();

			rep.VariationIndexPulseRate = Math.Round(bpmResultTrial.Parameters.Find(p => p.Code == ParameterCode._sleep_var_bpm_r).MeasuredValue, 1).ToString();

			string GetParameterValueString(Parameter parameter)
			{
				string valueStr = Math.Round((parameter?.MeasuredValue ?? 0), 1).ToString();
				string result = valueStr == "NaN" || valueStr == "0" ? "--" : valueStr;
				return result;
			}
		}
	}
}
