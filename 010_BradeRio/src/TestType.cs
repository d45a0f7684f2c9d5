namespace BradeRio;

public enum TestType
{
    FVC,
    VC,
    MVV,
    Oximetry = 5,
    Calibration = 6,
    Undefined = 255,
    // names the device parsers (SymeTro) use
    SixMinuteWalk = 7,
    LastInvalid = 8,
    Dms = 9,
    // names the device layer (MidaVik) uses
    FIRMWARE_UPDATE = 10
}
