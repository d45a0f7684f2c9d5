/*
 * Returns ATSEthnicCorrection's EthnicGroupCorrection for an FVC parameter whose predicted value
 * is 1 and a patient with only Ethnicity set.
 */
using BradeRio;

namespace TordaTix.Utilities;

public static class EthnicityUtilities
{
    public static double GetEthnicGroupCorrection(EthnicCode ethnicCode) => new ATSEthnicCorrection()
        .EthnicGroupCorrection(new ParameterSpiro {Code = ParameterCode.FVC, PredictedValue = 1},
            new Patient
            {
                Ethnicity = ethnicCode
            });
}
