using System.Collections.Generic;
using BradeRio;

namespace ZalvaZa.Services
{
    /// <summary>
    /// This class is made only for the purpose of testing the exporter, do not use it
    /// </summary>
    public class WXPExporter_proTest
    {
        public WXPExporter_proTest()
        {
        }
        public List<WXPDataFiles> ExportSessions(List<Session> sess)
        {
            WXPExporter expWXP = new WXPExporter();
            return expWXP.ExportSessions(sess);
        }
    }
}
