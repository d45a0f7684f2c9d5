namespace BradeRio
{
    public static class TrialStatusExtension
    {
        public static bool IsTrialStatusValid(this Trial trial)
        {
            if (trial is TrialSpiro)
            {
                bool ok = false;

                if (trial.TrialType == TrialTypeCode.FVC)
                {
                    ok = trial.GetParamaterMeasuredValue(ParameterCode.FIVC, null) != 0
                         && trial.GetParamaterMeasuredValue(ParameterCode.FVC, null) != 0
                         && trial.GetParamaterMeasuredValue(ParameterCode.FEV1, null) != 0;
                }
                else if (trial.TrialType == TrialTypeCode.VC)
                {
                    ok = trial.GetParamaterMeasuredValue((ParameterCode)26, null) != 0
                         || trial.GetParamaterMeasuredValue((ParameterCode)24, null) != 0
                         || trial.GetParamaterMeasuredValue((ParameterCode)23, null) != 0;
                }
                else if (trial.TrialType == TrialTypeCode.MVV && trial.GetParamaterMeasuredValue((ParameterCode)35, null) != 0)
                {
                    ok = true;
                }

                if (ok)
                {
                    trial.Status = TrialStatus.Valid;
                    return true;
                }
            }
            else if (trial is TrialOxi)
            {
                if (trial.GetParamaterMeasuredValue((ParameterCode)42, null) != 0
                    && trial.GetParamaterMeasuredValue((ParameterCode)40, null) != 0
                    && trial.GetParamaterMeasuredValue((ParameterCode)41, null) != 0
                    && trial.GetParamaterMeasuredValue((ParameterCode)45, null) != 0
                    && trial.GetParamaterMeasuredValue((ParameterCode)43, null) != 0
                    && trial.GetParamaterMeasuredValue((ParameterCode)44, null) != 0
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
