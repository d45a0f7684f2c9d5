using System;
using System.Linq;

namespace BradeRio.Utilities;

/// <summary>
///     Some math functions for Oxymetry data.
/// </summary>
public static class TrialOxiUtility
{
    /// <summary>
    ///     <para>
    ///         Gets the percentage of the measured value of the time the SpO2 is below certain threshold.
    ///         For example, the percentage of the time a patient is under 90% of SpO2 during the six minute walking test.
    ///     </para>
    /// </summary>
    /// <param name="trialOxi">trial</param>
    /// <param name="code">ParameterCode</param>
    /// <returns>percentage value</returns>
    public static double GetPercParameterValue(TrialOxi trialOxi, ParameterCode code)
    {
        var p = trialOxi.Parameters.FirstOrDefault(p => p.Code == code);
        if (p == null)
        {
            return 0;
        }

        switch (code)
        {
            // Six Minute Walk Test
            case ParameterCode.OXI_6WT_BASELINE_T90:
            case ParameterCode.OXI_6WT_BASELINE_T89:
            case ParameterCode.OXI_6WT_BASELINE_T40:
            case ParameterCode.OXI_6WT_BASELINE_T120:
            case ParameterCode.OXI_6WT_BASELINE_T88:
            case ParameterCode.OXI_6WT_BASELINE_T87:
            case ParameterCode.OXI_6WT_BASELINE_T5:
                return GetPercentage(trialOxi, p, ParameterCode.OXI_6WT_BASELINE_TIME);
            case ParameterCode.OXI_6WT_WALK_T90:
            case ParameterCode.OXI_6WT_WALK_T89:
            case ParameterCode.OXI_6WT_WALK_T40:
            case ParameterCode.OXI_6WT_WALK_T120:
            case ParameterCode.OXI_6WT_WALK_T88:
            case ParameterCode.OXI_6WT_WALK_T87:
            case ParameterCode.OXI_6WT_WALK_T5:
                return GetPercentage(trialOxi, p, ParameterCode.OXI_6WT_WALK_TIME);
            case ParameterCode.OXI_6WT_POSTWALK_T90:
            case ParameterCode.OXI_6WT_POSTWALK_T89:
            case ParameterCode.OXI_6WT_POSTWALK_T40:
            case ParameterCode.OXI_6WT_POSTWALK_T120:
            case ParameterCode.OXI_6WT_POSTWALK_T88:
            case ParameterCode.OXI_6WT_POSTWALK_T87:
            case ParameterCode.OXI_6WT_POSTWALK_T5:
                return GetPercentage(trialOxi, p, ParameterCode.OXI_6WT_POSTWALK_TIME);
            // Generic
            case ParameterCode.OXI_GENERIC_T90:
            case ParameterCode.OXI_GENERIC_T89:
            case ParameterCode.OXI_GENERIC_T40:
            case ParameterCode.OXI_GENERIC_T120:
            case ParameterCode.OXI_GENERIC_T88:
            case ParameterCode.OXI_GENERIC_T5:
                if (trialOxi.Analysis_Points <= 0)
                {
                    return 0;
                }

                return Math.Round((p.MeasuredValue / ((trialOxi.Analysis_Points - 1) * trialOxi.TimeStep_sec) * 100), 1);
            // Percentage of prediction and percentage of LLN prediction
            case ParameterCode.OXI_6WT_DISTANCE_PREDICTED:
            case ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN:
                return Math.Round(((p.MeasuredValue * 100) / trialOxi.Distance), 1);
            default:
                return p.MeasuredValue;
        }
    }

    private static double GetPercentage(TrialOxi trial, Parameter parameter, ParameterCode refparameter)
    {
        double percentage;
        var refp = trial.Parameters.FirstOrDefault(p => p.Code == refparameter);
        percentage = Math.Round(parameter.MeasuredValue / refp.MeasuredValue * 100, 1);
        if (!(percentage >= 0))
        {
            return 0;
        }

        return percentage;
    }
}
