#pragma warning disable CA1707 // Remove underscores from enuum names
namespace GaltaTia.Enums
{
    /// <summary>
    /// In order not to introduce breaking changes, adjust <see cref="ValneviaSupportedProviderExtensions"/> 
    /// accordingly to new enum
    /// </summary>
    public enum ValneviaSupportedProvider
    {
        UNKNOWN,
        ATHENA_HEALTH,
        CERNER,
        EPIC,
        GENERAL_ELECTRIC_HEALTH,
        HSP_CONSORTIUM,
        ALL_SCRIPTS,
        ECLINICALWORKS,
        OMRON_CHINA,
        VALNEVIA_HL7,
        DDS,
        DORTARIO,
        MIRSPIRO_BRIDGE = 200
    }
}
#pragma warning restore CA1707
