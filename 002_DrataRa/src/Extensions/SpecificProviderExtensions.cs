/*
 * Maps a protocol provider value to a display name: Norav gets its own name and every other value
 * gets a generic label.
 */
using ZalvaZa;

namespace DrataRa.Extensions
{
    internal static class SpecificProviderExtensions
    {
        internal static string GetName(this ProtocolSpecificProvider provider)
        {
            if (provider == ProtocolSpecificProvider.Norav)
            {
                return "Norav";
            }
            return "Your provider";
        }
    }
}
