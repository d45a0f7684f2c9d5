/*
 * Two modes, performing tests or reading a session; PERFORM_TESTS is the zero default.
 */
namespace ZalvaZa.Enums
{
    public enum XProtocolMode
    {
        PERFORM_TESTS,
        READ_SESSION
    }
}
