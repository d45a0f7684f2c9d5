namespace BradeRio;

// NOTE! Is is used in DB!
public enum TrialTypeCode
{
    // no trial type given (a default argument)
    NOT_DEFINE = -1,
    FVC = 0,
    VC = 1,
    MVV = 2,
    // best test (DrataRa's results table and print/load utilities)
    BT = 3,

    Oximetry = 5,
}
