/*
 * Numbers each database source kind explicitly from 1 to 5, leaving 0 unnamed.
 */
namespace ZalvaZa
{
    public enum DatabaseType { LegacyWinspiroPRO = 1, NDD = 2, Cosmed = 3, MicroMedical = 4, MidMark = 5 };
}
