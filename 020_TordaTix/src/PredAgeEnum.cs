namespace TordaTix;

/// <summary>Age limits in whole years (anos) that the NHANES III / Wang age bands check.</summary>
internal enum PredAgeEnum
{
    ANOS6 = 6,
    ANOS8 = 8,
    ANOS11 = 11,
    ANOS12 = 12,
    ANOS18 = 18,
    ANOS20 = 20,
    ANOS25 = 25
}
