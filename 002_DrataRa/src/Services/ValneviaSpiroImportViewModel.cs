// Import of a ValneviaSpiro 1.x database: the importer program (SylaFen, started with /I beside this program) does it.
using System.Diagnostics;
using System.IO;
using DrataRa.ViewModels;

namespace DrataRa.Services
{
    public class ValneviaSpiroImportViewModel : DesertViewModel
    {
        private bool _openedAutomatically;

        public void Initialize(bool openedAutomatically)
        {
            _openedAutomatically = openedAutomatically;
        }

        public void StartImport(string dbPath)
        {
            string importer = Path.Combine(AppContext.BaseDirectory, "SylaFen.exe");
            if (!File.Exists(importer))
            {
                SeltaVel.ValneviaLogger.WriteErrorLog($"Importer not found: {importer} (database {dbPath}, opened automatically: {_openedAutomatically})");
                return;
            }
            Process.Start(new ProcessStartInfo(importer, "/I") { UseShellExecute = true });
        }
    }
}
