/*
 * Exposes all of a connection's configurations, plus the two singled out for fetching patients and
 * for sending test results.
 */
using System.Collections.Generic;
using GaltaTia.Interfaces;

namespace GaltaTia.Interfaces
{
    public interface IValneviaInteroperabilityConnection
    {
        IEnumerable<IValneviaInteroperabilityConfiguration> Configurations { get; }

        IValneviaInteroperabilityConfiguration PatientGetConfiguration
        {
            get;
        }

        IValneviaInteroperabilityConfiguration TestResultSendConfiguration
        {
            get;
        }

    }
}
