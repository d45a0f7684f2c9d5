/*
 * Asynchronously returns an API key and secret key pair after a one-second delay, with the same
 * pair for every provider value.
 */
using System.Threading.Tasks;
using GaltaTia.Enums;

namespace DrataRa.Helper.Utilities;

internal static class EhrSecretKeyUtility
{
    internal static async Task<(string? apiKey, string? secretKey)> GetApiAndSecretKey(
        ValneviaSupportedProvider provider)
    {
        await Task.Delay(1000);
        return ("YOUR_API_KEY", "YOUR_SECRET_KEY");
    }
}
