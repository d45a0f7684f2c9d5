namespace LandaBex.Token
{
    /// <summary>
    /// An enumeration of the supported OAuth Errors
    /// </summary>
    public enum SmartErrorEnum
    {
        UNKNOWN,

        /// <summary>
        /// Could not retrieve SMART endpoints
        /// </summary>
        SMART_ENDPOINTS_NOT_AVAILABLE,

        /// <summary>
        /// Registration to smart server failed
        /// </summary>
        REGISTRATION_FAILED,

        /// <summary>
        /// Error at login
        /// </summary>
        LOGIN_ERROR,

        /// <summary>
        /// Authorization response lacks the code
        /// </summary>
        MALFORMED_AUTHORIZATION_RESPONSE,

        /// <summary>
        /// state in authorization response doesn't match the state passed by the original authorize
        /// model
        /// </summary>
        INVALID_STATE_IN_RESPONSE,

        /// <summary>
        /// Error in the request to exchange an access token
        /// </summary>
        ERROR_IN_TOKEN_EXCHANGE
    }
}
