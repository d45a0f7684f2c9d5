/*
 * Carries export settings as plain settable properties: an anonymous-user flag, a post flag and a
 * PDF path.
 */
namespace ZalvaZa.Models;

public class ExportConfiguration
{
    public ExportConfiguration()
    {
    }

    /// <summary>
    /// Sets only AnonymousUser; IsPost stays false and PdfPath null until assigned.
    /// </summary>
    public ExportConfiguration(bool anonymousUser)
    {
        AnonymousUser = anonymousUser;
    }

    public bool AnonymousUser { get; set; }
    public bool IsPost { get; set; }
    public string PdfPath { get; set; }
}
