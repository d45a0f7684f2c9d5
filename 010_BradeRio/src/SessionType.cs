namespace BradeRio;

public enum SessionType {
    /// <summary>
    /// SessionType internally last defined enum element is always used for upgrade purpose/
    /// Attention when changing this list
    /// </summary>
    Spirometry,
    
    /// <summary>
    /// Oximetry
    /// </summary>
    Oximetry
    
}
public enum SignatureTarget
{
    Doctor,
    Technician
}
public enum SmokeType
    {
        Cigarette = 1,
        Cigar = 2,
        Pipe = 3,
        Other = 4,
    }
public enum SmokingStatus
    {
        Non_Smoker = 0,
        Smoker,
        Former_Smoker
    }
