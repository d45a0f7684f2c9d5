using Newtonsoft.Json;

namespace IxvaNia.V5
{
    public class LoginRequest
    {
        public LoginRequest() { }

        public LoginRequest(string username, string password)
        {
            Username = username ?? throw new ArgumentNullException(nameof(username));
            Password = password ?? throw new ArgumentNullException(nameof(password));
        }

        /// <summary>
        /// Login username (usually an email address)
        /// </summary>
        [JsonProperty("username")]
        public string Username { set; get; } = null!;
        /// <summary>
        /// User password
        /// </summary>
        [JsonProperty("password")]
        public string Password { set; get; } = null!;
    }

    public class LoginResponse
    {
        public LoginResponse() { }

        public LoginResponse(LoginResult loginResult)
        {
            LoginResult = loginResult;
            BearerToken = null;
        }

        public LoginResponse(LoginResult loginResult, string message)
        {
            LoginResult = loginResult;
            BearerToken = null;

            Message = message;
        }

        public LoginResponse(string bearerToken)
        {
            BearerToken = bearerToken;
            LoginResult = LoginResult.Bearer_Token;
        }
        /// <summary>
        /// Login result, if other than "Bearer_Token" the <c>BearerTooken</c> will be set to null for security
        /// </summary>
        public LoginResult LoginResult { set; get; }

        /// <summary>
        /// Bearer token for OAuth authentication from a successful login
        /// </summary>
        [JsonProperty("access_token")]
        public string? BearerToken { set; get; }

        /// <summary>
        /// Refresh token for getting new Bearer token when the current one expire
        /// </summary>
        [JsonProperty("refresh_token")]
        public string? RefreshToken { set; get; }

        /// <summary>
        /// Error message in case of error
        /// </summary>
        [JsonProperty("message")]
        public string? Message { set; get; }
    }
}
