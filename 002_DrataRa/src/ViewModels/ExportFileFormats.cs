// ReSharper disable once CheckNamespace
namespace DrataRa.ViewModels
{
    public enum ExportFileFormats
    {
        ATS,
        CSV,
        GDT,
        HL7,
        MIRDB,
        PDF
    }
}
