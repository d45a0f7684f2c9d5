/*
 * Holds one constant name string; because it is a const, callers copy its value at compile time.
 */
namespace GaltaTia
{
    public static class ValneviaInteroperabilityConstants
    {
        public const string ValneviaName = "Northwind Respiratory Devices";
    }
}
