/*
 * Exports a session list through HL7Exporter with the anonymous flag false.
 */
using BradeRio;

namespace ZalvaZa.Services
{
    public class HL7Exporter_proTest
    {
        public string ExportSessions(List<Session> sess)
        {
            return new HL7Exporter().ExportSessions(sess, false);
        }
    }
}
