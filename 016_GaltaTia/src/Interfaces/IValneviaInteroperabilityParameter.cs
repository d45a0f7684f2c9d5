/*
 * Describes one timestamped measured value with its code; the unit and parameter type are
 * read-only, while the other properties can be set.
 */
using System;
using BradeRio;

namespace GaltaTia.Interfaces
{
    public interface IValneviaInteroperabilityParameter
    {
        DateTime DateAndTime { get; set; }

        double MeasuredValue { get; set; }

        ParameterCode Code { get; set; }

        MeasureUnitCode MeasureUnit { get; }

        ParameterType ParameterType { get; }
    }
}
