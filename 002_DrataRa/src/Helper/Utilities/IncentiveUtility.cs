/*
 * Decides whether to show the incentive display for the selected patient and builds its
 * configuration. The setting can turn it off, always show it, or show it only up to an age limit.
 * The configuration uses the same predicted-value tables as interpretation.
 */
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
        IncentiveMode incentiveMode = SettingService.GetSingle<IncentiveMode>(SettingKey.Show_Incentive);
        switch (incentiveMode)
        {
            case IncentiveMode.Never:
                return false;
            case IncentiveMode.Show_Always:
                break;
            case IncentiveMode.Choose_Years:
                // With no selected patient the age is null, the comparison below is false, and the
                // incentive is shown.
                var patientAge = currentSelectedPatient?.Age;
                double ageLimit =
                    UserService.Instance.GetSingleIntegerSetting(SettingKey.Show_Incentive_Years);
                // Example: a patient aged 12 with a limit of 10 gives false; aged exactly 10 still
                // gives true.
                if (patientAge > ageLimit)
                {
                    return false;
                }

                break;
        }

        // Any mode not listed above also returns true.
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
