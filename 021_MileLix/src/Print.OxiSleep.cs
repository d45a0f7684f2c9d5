/*
 * Fills a sleep oximetry report from the first trial of an oximetry session. It sets the display
 * options and renders the combined oximetry chart, the position chart and the OXY_Vmu chart. It
 * then computes means and three-minute baselines directly from the curve points. Finally it copies
 * stored trial parameters, plus the results of two separate analysis runs, into text fields.
 * Numbers are rounded to one decimal before becoming strings, and durations in seconds are
 * formatted by SecondsToDate. FillOxiData reaches this method when the print type is OXI_SLEEP.
 */
using RenraLio;
using BradeRio;
using BelvaDex;
using PdfSharp.Pdf;
using System;
using System.Linq;

namespace MileLix
{
	public partial class Print
	{
		private static void FillOxiDataSleep(Report report, Session session, PrintConfiguration printConfiguration)
		{
			// Only the first trial is read, and it must be a TrialOxi; the report must be a
			// ReportOxySleep, or the cast throws InvalidCastException.
			TrialOxi trial = (TrialOxi)session.Trials[0];
			ReportOxySleep rep = (ReportOxySleep)report;

			rep.ShowPatientEthnicity = printConfiguration.GetOptionValue(PrintOption.ShowPatientEthnicity);
			rep.ShowLastCalibrationDate = printConfiguration.GetOptionValue(PrintOption.ShowLastCalibrationDate);

			SessionOxi sessionOxi = (SessionOxi)session;

			if(sessionOxi.TrialOxi != null)
			{
				// The combined chart is rendered only when the session holds a TrialOxi; otherwise
				// ChartSpO2bpm keeps whatever value it already had.
				rep.ChartSpO2bpm = WinFormOxiChartUtilityV2.GetCombinedImage(sessionOxi.TrialOxi);
			}

			rep.ChartPosition = WinFormChartUtility.GetImage(ChartType.OXY_Position, session);
			rep.ChartVmu = WinFormChartUtility.GetImage(ChartType.OXY_Vmu, session);

			rep.TimeAnalized = trial.Duration.ToString();

			// Each ConvertAll casts every curve point to CurvePointOxi. A reading counts as valid
			// only when it is above zero, and the first valid reading anchors the baseline window
			// below.
			CurvePointOxi firstValidSpo2Point = trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FirstOrDefault(cp => cp.SpO2 > 0);
			CurvePointOxi firstValidBpmPoint = trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FirstOrDefault(cp => cp.HeartRate > 0);

			if(firstValidSpo2Point != null)
			{
				rep.Spo2mean = Math.Round(trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FindAll(cp =>cp.SpO2> 0).Average(cp => cp.SpO2),1).ToString();
				// The baseline averages the valid SpO2 readings whose timestamps fall within three
				// minutes of the first valid one, both ends inclusive: a first valid reading at
				// 00:10:00 gives a window up to 00:13:00.
				rep.Spo2base = Math.Round(trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).Where(cp => cp.SpO2 >0 && cp.TimeStamp >= firstValidSpo2Point.TimeStamp && cp.TimeStamp <= firstValidSpo2Point.TimeStamp.AddMinutes(3)).Average(cp => cp.SpO2),1).ToString();
			}
			else
			{
				// Without any positive reading, Average would run on an empty sequence and throw,
				// so "--" is printed instead.
				rep.Spo2mean = "--";
				rep.Spo2base = "--";
			}
			

			if(firstValidBpmPoint != null)
			{
				rep.BpmBase = Math.Round(trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).Where(cp => cp.HeartRate > 0 && cp.TimeStamp >= firstValidBpmPoint.TimeStamp && cp.TimeStamp <= firstValidBpmPoint.TimeStamp.AddMinutes(3)).Average(cp => cp.HeartRate), 1).ToString();
				rep.BpmMean = Math.Round(trial.CurvePoints.ConvertAll(cp => (CurvePointOxi)cp).FindAll(cp => cp.HeartRate > 0).Average(cp => cp.HeartRate), 1).ToString();
			}
			else
			{
				rep.BpmBase = "--";
				rep.BpmMean = "--";
			}

			rep.BpmT40 = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T40).MeasuredValue,1).ToString();
			rep.BpmT120 = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T120).MeasuredValue,1).ToString();

			// Each analysis takes the trial and returns a TrialOxi; the desaturation and
			// pulse-rate variation values below are read from these returned trials, not from
			// trial.
			TrialOxi spo2ResultTrial = new SleepOximetry().SleepOximetryAnalisys(trial);

			TrialOxi bpmResultTrial =  new SleepHr().SleepHrAnalisys(trial);

			// Each Find here must match a parameter, because MeasuredValue is read without a null
			// check and a missing code throws NullReferenceException.
			rep.Spo2Min = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_SPO2MIN).MeasuredValue, 1).ToString();
			rep.Spo2Max = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_SPO2MAX).MeasuredValue, 1).ToString();
			// The int cast drops fractional seconds before SecondsToDate formats the duration.
			rep.Spo2T90Time = SecondsToDate((int)trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T90).MeasuredValue);
			// This gives the percentage of analysed time: measured seconds times 100 over the
			// trial duration in seconds. For example, 900 s below threshold in a 28800 s trial
			// gives 3.125, printed as 3.1.
			rep.Spo2T90perc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T90).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.Spo2T89Time = SecondsToDate((int)trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T89).MeasuredValue);
			rep.Spo2T89perc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T89).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.Spo2T88Time = SecondsToDate((int)trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T88).MeasuredValue);
			rep.Spo2T88perc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T88).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.Spo2T2Perc = "0";
			rep.Spo2T4Perc = "0";
			rep.BpmBase = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_BASEBPM).MeasuredValue,1).ToString();
			rep.BpmMean = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_HRAVG).MeasuredValue,1).ToString();
			rep.BpmMin = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_HRMIN).MeasuredValue, 1).ToString();
			rep.BpmMax = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_HRMAX).MeasuredValue,1).ToString();
			rep.BpmT40 = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T40).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.BpmT120 = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_T120).MeasuredValue * 100 / trial.Duration.TotalSeconds, 1).ToString();
			rep.BradycardiaPerc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS).MeasuredValue, 1).ToString();
			rep.TachycardiaPerc = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS).MeasuredValue, 1).ToString();
			rep.TotalDesaturationEvents = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NUMDESAT).MeasuredValue, 1).ToString();
			rep.Spo2odiIndex = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_ODI).MeasuredValue, 1).ToString();
			Parameter parameter = spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_SUPINE_ODI);
			// The position-split ODI values go through GetParameterValueString, so a missing
			// parameter prints "--" instead of throwing.
			rep.Spo2odiSupine = GetParameterValueString(parameter);

			parameter = spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NON_SUPINE_ODI);
			rep.Spo2odiNonSupine = GetParameterValueString(parameter);
			rep.Spo2meanDesaturationDuration = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_AVGDESATLEN).MeasuredValue, 1).ToString();
			rep.DesaturationPeak = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_MAXDROP).MeasuredValue, 1).ToString();
			parameter = spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_AVGDROPS);
			rep.MeanDesaturation = GetParameterValueString(parameter);
			rep.MaxDurationDesaturation = Math.Round(spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_MAXDESATLEN).MeasuredValue, 1).ToString();
			// Desaturation durations from the analysis result are also truncated to whole seconds
			// before formatting.
			rep.Spo2nod89 = SecondsToDate((int)spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NOD89DURATION).MeasuredValue);
			rep.Spo2nod90 = SecondsToDate((int)spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NOD85DURATION).MeasuredValue);

			rep.Spo2nod4 = SecondsToDate((int)spo2ResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_NOD4DURATION).MeasuredValue);

			rep.DeltaIndex = Math.Round(trial.Parameters.Find(p => p.Code == ParameterCode.OXI_GENERIC_DELTAINDEX).MeasuredValue, 1).ToString();

			rep.VariationIndexPulseRate = Math.Round(bpmResultTrial.Parameters.Find(p => p.Code == ParameterCode.OXI_SLEEP_HR_INDEX).MeasuredValue, 1).ToString();

			// A null parameter counts as 0, and the value is rounded to one decimal. Text equal to
			// "NaN" or "0" becomes "--", so 0.04 rounds to 0 and prints "--", while 2.37 prints
			// "2.4".
			string GetParameterValueString(Parameter parameter)
			{
				string valueStr = Math.Round((parameter?.MeasuredValue ?? 0), 1).ToString();
				return valueStr == "NaN" || valueStr == "0" ? "--" : valueStr;
			}
		}
	}
}
