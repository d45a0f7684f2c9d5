/*
 * Formats a trial's parameter values as display strings and returns "--" when the parameter is
 * absent.
 */
using System;
using System.Linq;
using BradeRio;
using BradeRio.Utilities;

namespace DrataRa.Helpers.Utilities
{
    public static class TrialUtility
    {
        private const string VALUE_ABSENT_STRING = "--";

        public static string GetParameterString(Trial trial, ParameterCode code, int numberOfZeroes = 1, bool showEvenIfZero = false)
        {
            var param = trial.Parameters.FirstOrDefault(p => p.Code == code);

            // A zero value counts as absent unless showEvenIfZero is set, in which case "0" is
            // returned.
            if (param is null || param.MeasuredValue == 0) return showEvenIfZero ? "0" : VALUE_ABSENT_STRING;

            // numberOfZeroes sets the number of optional decimals: 2 gives the format "0.##", so
            // 3.456 shows as "3.46" and 3.0 as "3"; 0 gives the format "0".
            return param.MeasuredValue.ToString("0" + (numberOfZeroes == 0 ? "" : "." + new string('#', numberOfZeroes)));
        }

        public static string GetPercString(TrialOxi trial, ParameterCode code)
        {
            var param = trial.Parameters.FirstOrDefault(p => p.Code == code);

            if (param is null) { return VALUE_ABSENT_STRING; }

            var paramValue = TrialOxiUtility.GetPercParameterValue(trial, code);

            return paramValue + "%";
        }

        public static string GetTimeString(Trial trial, ParameterCode code, TimeSpan referenceTimeSpan)
        {
            var param = trial.Parameters.FirstOrDefault(p => p.Code == code);

            if (param is null) return VALUE_ABSENT_STRING;
            
            var timeSpan = TimeSpan.FromSeconds(param.MeasuredValue);

            // The days part is not shown: 90000 s formats as "01:00:00".
            return timeSpan.ToString(@"hh\:mm\:ss");
        }
    }
}
