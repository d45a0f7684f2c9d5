/*
 * Spiro feature flags with explicit values; None (0) is the default.
 */
namespace DrataRa.Enums
{
    internal enum ValneviaSpiroFeature
    {
        None = 0,
        ArtiQ01 = 1,
        SecondOpinion = 2,
        Net = 3,
        Omnidoc = 4
    }
}
