/*
 * Answers two yes/no questions about a provider by switching on its value, where the second test
 * relies on the numeric values of the enum members.
 */
namespace GaltaTia.Enums
{
    public static class ValneviaSupportedProviderExtensions
    {
        /// <summary>
        /// Only UNKNOWN, HSP_CONSORTIUM and MIRSPIRO_BRIDGE report false; any other value,
        /// including undeclared cast integers, reports true.
        /// </summary>
        public static bool IsCurrentlySupported(this ValneviaSupportedProvider provider)
        {
            switch (provider)
            {
                case ValneviaSupportedProvider.UNKNOWN:
                case ValneviaSupportedProvider.HSP_CONSORTIUM:
                    return false;
                case ValneviaSupportedProvider.MIRSPIRO_BRIDGE:
                    return false;
                default:
                    return true;
            }
        }

        public static bool IsUntill206Version(this ValneviaSupportedProvider provider)
        {
            switch (provider)
            {
                case ValneviaSupportedProvider.UNKNOWN:
                case ValneviaSupportedProvider.HSP_CONSORTIUM:
                case ValneviaSupportedProvider.MIRSPIRO_BRIDGE:
                    return false;
                default:
                    // ATHENA_HEALTH (1) through DDS (10) pass, while DORTARIO (11) and any higher
                    // cast value fail; a negative cast also passes.
                    return (int)provider <= 10;                   
            }
        }
    }
}
