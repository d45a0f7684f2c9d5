/*
 * Spiro edition kinds; Gold is first and is the default.
 */
namespace DrataRa.Enums
{
    internal enum ValneviaSpiroVersionType
    {
        Gold,
        Platinum
    }
}
