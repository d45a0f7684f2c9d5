namespace GaltaTia.Enums;

/// <summary>
/// MIR HL7 standards
/// </summary>
public enum HL7Standard : byte
{
    /// <summary>
    /// None
    /// </summary>
    None = 0,

    /// <summary>
    /// Version of HL7 MIR standard
    /// </summary>
    Hl7MirVersion = 1,

    /// <summary>
    /// Version of HL7 standard
    /// </summary>
    Hl7Version251 = 2
}
