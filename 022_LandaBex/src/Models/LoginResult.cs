/*
 * Carries the outcome of the browser login: either the authorization code, or an error kind and
 * message. SmartAuthenticator tells them apart by whether ErrorEnum is set.
 */
using LandaBex.Token;

namespace LandaBex.Models
{
    internal class LoginResult
    {
        public LoginResult(string code)
        {
            Code = code ?? throw new ArgumentNullException(nameof(code));
        }
        public LoginResult(SmartErrorEnum errorEnum, string error)
        {
            ErrorEnum = errorEnum;
            Error = error;
        }

        internal string Code { get; set; }
        internal SmartErrorEnum? ErrorEnum { get; set; }
        internal string? Error { get; set; }
    }
}
