/*
 * WriteLog has an empty body, so calls to it do nothing.
 */
namespace AlvaRo
{
    internal static class Utils
    {
        internal static void WriteLog(string message)
        {
        }
    }
}
