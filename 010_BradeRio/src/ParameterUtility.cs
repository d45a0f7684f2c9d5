/*
 * Hides parameter codes listed in ParametersToBeRemoved, either from all enum codes or from a
 * given parameter sequence.
 */
using BradeRio.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio
{
    public static class ParameterUtility
    {
        public static IEnumerable<ParameterCode> GetPublicParameters()
        {
            return EnumUtility<ParameterCode>.GetEnumerable().Where(p => !ValneviaCalibrationConstants.ParametersToBeRemoved.Contains(p));
        }

        /// <summary>
        /// The filter runs lazily, checking each code when the result is enumerated.
        /// </summary>
        public static IEnumerable<Parameter> FilterParameters(IEnumerable<Parameter> parameters)
        {
            return parameters.Where(p => !ValneviaCalibrationConstants.ParametersToBeRemoved.Contains(p.Code));
        }
    }
}
