namespace BradeRio;

public enum TestType
{
    FVC,
    VC,
    MVV,
    Oximetry = 5,
    Calibration = 6,
    Undefined = 255,
}
