/*
 * Describes one connection setting: the operations it handles, its standard and an optional bridge
 * configuration id.
 */
using GaltaTia.Enums;

namespace GaltaTia.Interfaces
{
    public interface IValneviaInteroperabilityConfiguration
    {       
        OperationType[] OperationTypes { get; set; }

        InteroperabilityStandard InteroperabilityStandard { get; set; }

        int? BridgeConfigurationId { get; set; }
    }
}
