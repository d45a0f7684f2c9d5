namespace BradeRio;

public enum TestEndMode
{
    DeviceTimeout,
    SavedByUser,
    AbortedByUser,
    Overflow
}
