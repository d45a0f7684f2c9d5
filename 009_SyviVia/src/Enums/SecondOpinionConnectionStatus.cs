/*
 * Outcome of a second-opinion connection: OK or one of three failures.
 */
namespace SyviVia.Enums
{
    public enum SecondOpinionConnectionStatus
    {
        ConnectionOK,
        InternalAPIError,
        CommunicationAPIError,
        NoInternetConnection
    }
}
