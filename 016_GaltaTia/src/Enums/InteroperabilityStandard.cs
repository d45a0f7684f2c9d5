/*
 * Lists the data-exchange standards a connection can use, stored in a single byte.
 */
namespace GaltaTia.Enums
{
    public enum InteroperabilityStandard : byte
    {
        None,
        FHIR,
        Hl7_v3_Ccda,
        File_System,
        AthenaNetApi,
        XChangeProtocol,
        GDT,
        VALNEVIA_HL7_WebService,
        VALNEVIA_HL7_FileSystem,
        DDS_VALNEVIA,
        DDS_MANDY,
        DDS_MOBY = 12,
        DDS_SELDEVO = 13,
        /// <summary>
        /// Declared out of order but fixed at 11, so DDS_MANDY implicitly keeps 10 and values 0
        /// through 16 stay unique.
        /// </summary>
        DORTARIO = 11,
        RfiProtocol = 14,
        Cnam_Fct = 15,
        WebSocketHl7 = 16,
        Other = 255
    }
}
