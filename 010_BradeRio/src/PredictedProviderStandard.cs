/*
 * Three standard families numbered 0–2; GLI_Standard is the default value.
 */
namespace BradeRio;

public enum PredictedProviderStandard 
{
    GLI_Standard = 0,
    NHANESIII_Standard = 1,
    ERS_Standard = 2
}
