/*
 * Decides whether a trial has usable results from its measured parameter values. As a side effect
 * it writes Status, so each call overwrites the trial's previous status. A trial that is neither
 * TrialSpiro nor TrialOxi is always marked Invalid.
 */
namespace BradeRio
{
    public static class TrialStatusExtension
    {
        public static bool IsTrialStatusValid(this Trial trial)
        {
            if (trial is TrialSpiro)
            {
                bool ok = false;

                // An FVC trial needs all three values to be nonzero. For example, FIVC 0 makes it
                // invalid even when FVC and FEV1 are set.
                if (trial.TrialType == TrialTypeCode.FVC)
                {
                    ok = trial.GetParamaterMeasuredValue(ParameterCode.FIVC, null) != 0
                         && trial.GetParamaterMeasuredValue(ParameterCode.FVC, null) != 0
                         && trial.GetParamaterMeasuredValue(ParameterCode.FEV1, null) != 0;
                }
                else if (trial.TrialType == TrialTypeCode.VC)
                {
                    // A VC trial passes if any one of the three values is nonzero.
                    ok = trial.GetParamaterMeasuredValue(ParameterCode.VC, null) != 0
                         || trial.GetParamaterMeasuredValue(ParameterCode.IVC, null) != 0
                         || trial.GetParamaterMeasuredValue(ParameterCode.EVC, null) != 0;
                }
                else if (trial.TrialType == TrialTypeCode.MVV && trial.GetParamaterMeasuredValue(ParameterCode.MVV, null) != 0)
                {
                    ok = true;
                }

                // A spirometry trial that fails, including one of any other trial type, falls
                // through to the Invalid status at the end.
                if (ok)
                {
                    trial.Status = TrialStatus.Valid;
                    return true;
                }
            }
            else if (trial is TrialOxi)
            {
                // An oximetry trial needs all six SpO2 and heart-rate statistics to be nonzero and
                // at least one curve point.
                if (trial.GetParamaterMeasuredValue(ParameterCode.OXI_GENERIC_SPO2AVG, null) != 0
                    && trial.GetParamaterMeasuredValue(ParameterCode.OXI_GENERIC_SPO2MAX, null) != 0
                    && trial.GetParamaterMeasuredValue(ParameterCode.OXI_GENERIC_SPO2MIN, null) != 0
                    && trial.GetParamaterMeasuredValue(ParameterCode.OXI_GENERIC_HRAVG, null) != 0
                    && trial.GetParamaterMeasuredValue(ParameterCode.OXI_GENERIC_HRMAX, null) != 0
                    && trial.GetParamaterMeasuredValue(ParameterCode.OXI_GENERIC_HRMIN, null) != 0
                    && trial.CurvePoints.Count > 0)
                {
                    trial.Status = TrialStatus.Valid;
                    return true;
                }
            }

            trial.Status = TrialStatus.Invalid;
            return false;
        }
    }

}
