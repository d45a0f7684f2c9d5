/*
 * Adds a measurement timestamp to the BradeRio spirometry parameter. It exposes the value, code,
 * unit and type through IValneviaInteroperabilityParameter by forwarding to the inherited members.
 */
using BradeRio;
using GaltaTia.Enums;
using GaltaTia.Interfaces;
using System;

namespace GaltaTia.Models.Parameters
{
    public class SpirometryParameter : ParameterSpiro, IValneviaInteroperabilityParameter
    {
        /// <summary>
        /// No constructor here sets it, so it holds default(DateTime) until a caller assigns it.
        /// </summary>
        public DateTime DateAndTime { get; set; }

        double IValneviaInteroperabilityParameter.MeasuredValue
        {
            get => MeasuredValue;
            set => MeasuredValue = value;
        }

        ParameterCode IValneviaInteroperabilityParameter.Code
        {
            get => Code;
            set => Code = value;
        }

        MeasureUnitCode IValneviaInteroperabilityParameter.MeasureUnit => MeasureUnit;
        ParameterType IValneviaInteroperabilityParameter.ParameterType => ParameterType;
    }
}
