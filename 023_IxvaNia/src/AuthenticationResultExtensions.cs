/*
 * Gives an AuthenticationResult as text; the result is simply its ToString output.
 */
using IxvaNia;

// ReSharper disable once CheckNamespace
namespace IxvaNia;

internal static class AuthenticationResultExtensions
{
    internal static string ToLocalizedString(this AuthenticationResult authenticationResult)
    {
        return authenticationResult.ToString();
    }
}
