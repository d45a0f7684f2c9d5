/*
 * Lazily yields the public parameter codes whose type matches, in ParameterUtility's order. The
 * source list is filtered again on every enumeration.
 */
using System.Collections.Generic;

namespace BradeRio
{
    public static class ParameterTypeExtensions
    {
        public static IEnumerable<ParameterCode> GetAllParameters(this ParameterType parameterType)
        {
            foreach (var parameterCode in ParameterUtility.GetPublicParameters())
            {
                if (parameterCode.GetParameterType() == parameterType)
                    yield return parameterCode;
            }
        }
    }
}
