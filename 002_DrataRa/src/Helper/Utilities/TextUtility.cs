/*
 * Both checks trim the text first and return false for null or blank input.
 */
using System;

namespace DrataRa.Helper.Utilities
{
    /// <summary>Checks of text typed into the network database form.</summary>
    public static class TextUtility
    {
        public static bool IsValidAddress(string address)
        {
            return Uri.CheckHostName(address?.Trim()) != UriHostNameType.Unknown;
        }

        public static bool IsValidTcpPort(string port)
        {
            // Accepts 1 to 65535: " 80 " passes, "0" and "65536" fail.
            return int.TryParse(port?.Trim(), out int value) && value > 0 && value <= 65535;
        }
    }
}
