namespace BradeRio;

public enum TestEndMode
{
    DeviceTimeout,
    SavedByUser,
    AbortedByUser,
    Overflow,
    // a calibration run whose expiration and inspiration both ended (DrataRa calibration screens)
    Combined,
    // the end of the test is not known yet (DrataRa calibration screens)
    NoEndComputedYet
}
