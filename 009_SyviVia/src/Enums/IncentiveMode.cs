/*
 * Three incentive display modes, stored as int values 0 to 2.
 */
namespace SyviVia.Enums
{
    public enum IncentiveMode : int
    {
        Show_Always = 0,
        Never = 1,
        Choose_Years = 2,
    }
}
