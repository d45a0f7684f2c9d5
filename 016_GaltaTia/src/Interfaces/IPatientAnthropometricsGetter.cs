/*
 * Reads a patient's measured heights and weights as lists of wrapped AnthropometricParameter
 * values; unlike the provider interface, startingDate has no default here.
 */
using GaltaTia.Models;
using GaltaTia.Models.Parameters;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GaltaTia.Interfaces
{
    public interface IPatientAnthropometricsGetter
    {
        Task<List<InteroperabilityResult<AnthropometricParameter>>> GetPatientMeasuredHeight(string patientId, DateTimeOffset? startingDate);

        Task<List<InteroperabilityResult<AnthropometricParameter>>> GetPatientMeasuredWeight(string patientId, DateTimeOffset? startingDate);
    }
}
