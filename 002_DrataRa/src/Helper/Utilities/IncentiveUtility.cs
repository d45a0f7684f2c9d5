using SyviVia.Enums;
using MidaVik;
using DrataRa.Helpers.Services;
using DrataRa.Services;

namespace DrataRa.Helper.Utilities;

internal static class IncentiveUtility
{
    internal static bool ShouldUseIncentive()
    {
        var currentSelectedPatient = SelectedPatientUtility.CurrentSelectedPatient;
        IncentiveMode incentiveMode = SettingService.GetSingle<IncentiveMode>(SettingKey.IncentiveMode);
        switch (incentiveMode)
        {
            case IncentiveMode.Disabled:
                return false;
            case IncentiveMode.Enabled:
                break;
            case IncentiveMode.DisabledForPatientOver:
                var patientAge = currentSelectedPatient?.Age;
                double ageLimit =
                    UserService.Instance.GetSingleIntegerSetting(SettingKey.IncentiveBonusVisualizationAgeLimit);
                if (patientAge > ageLimit)
                {
                    return false;
                }

                break;
        }

        return true;
    }

    internal static IncentiveConfiguration GetIncentiveConfiguration(byte difficultyLevel)
    {
        var currentSelectedPatient = SelectedPatientUtility.CurrentSelectedPatient;
        var (predictedValues, secondPredictedValuesTable) = DeviceAndInterpretationUtility.GetProviders();

        return new IncentiveConfiguration(currentSelectedPatient, predictedValues
            , secondPredictedValuesTable, difficultyLevel);
    }
}
