namespace BradeRio;

public enum TestEndMode
{
    DeviceTimeout,
    SavedByUser,
    AbortedByUser,
    Overflow,
    // a calibration run whose expiration and inspiration both ended (DrataRa calibration screens)
    Combined
}
