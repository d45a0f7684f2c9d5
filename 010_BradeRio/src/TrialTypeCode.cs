namespace BradeRio;

// NOTE! Is is used in DB!
public enum TrialTypeCode
{
    FVC = 0,
    VC = 1,
    MVV = 2,

    Oximetry = 5,
}
