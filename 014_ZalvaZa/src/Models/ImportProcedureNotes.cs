/*
 * Holds imported values as settable properties: a smoker-field presence flag, a provider name,
 * operator and study ids, and two protocol-typed objects.
 */
namespace ZalvaZa.Models;

public class ImportProcedureNotes
{
    public bool SmokerFieldPresentInPatientRepresentation { get; set; }
    public string InteroperabilityProvider { get; set; }
    public string IdOperator { get; set; }
    public string IdStudy { get; set; }
    public ProtocolExportedMainId MainId { get; set; }
    public ProtocolSpecificProvider SpecificProvider { get; set; }
}
