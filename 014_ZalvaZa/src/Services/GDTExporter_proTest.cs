/*
 * Wraps GdtExporter: each ExportSessions call creates a new exporter and returns the text it
 * produces.
 */
using System.Collections.Generic;
using BradeRio;
using ZalvaZa.Services.GDT;

namespace ZalvaZa.Services
{
    public class GDTExporter_proTest
    {
        public string ExportSessions(List<Session> sess)
        {
            GdtExporter exp = new GdtExporter();
            return exp.ExportSessions(sess);
        }
    }
}
