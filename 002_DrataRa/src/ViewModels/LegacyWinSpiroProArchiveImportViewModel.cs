/*
 * Specializes the generic packet import for the legacy spirometry database. It builds that
 * database lazily from the chosen file and gives it the application's groups and risk factors
 * before reading starts. It also keeps a resume point in an XML pending-import file: each packet
 * the base class saves updates the row for the current database tag with the last patient and
 * packet ids. A finished import removes that row and deletes the file once no rows remain. After
 * every packet it forces a compacting garbage collection.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime;
using System.Threading.Tasks;
using SyviVia.Enums;
using BradeRio;
using ZalvaZa;
using ValneviaUtilities;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.ViewModels
{
    public class LegacyWinSpiroProArchiveImportViewModel : ZalvaZaDatabaseOverlayViewModel
    {
        /// <summary>
        /// The stored setting holds the inverse of the property, so it is negated on read here and
        /// negated again on write in the setter; both sides must change together.
        /// </summary>
        private bool _doNotAskAgain = !SettingService.GetBoolean(SettingKey.Ask_For_WinspiroPro_Legacy_Database_Import);
        private bool _isValneviaStartupImport;
        private IDatabase _selectedDatabase;
        /// <summary>
        /// Holds the tag of the packet being handled. It is empty until the first packet arrives,
        /// and both the pending-file update and the final cleanup read it.
        /// </summary>
        internal string WinspiroDbTagName = string.Empty;

        /// <summary>
        ///     Qui memorizzo se ho gia' mostrato la finestra dell'importazione del db winspirOR
        /// </summary>
        public bool DoNotAskAgain
        {
            get => _doNotAskAgain;
            set
            {
                ChangeProperty(ref _doNotAskAgain, value);
                SettingService.UpdateSettingAsync(SettingKey.Ask_For_WinspiroPro_Legacy_Database_Import, true,
                    !value);
            }
        }

        public bool IsValneviaStartupImport
        {
            get => _isValneviaStartupImport;
            set => ChangeProperty(ref _isValneviaStartupImport, value);
        }

        /// <summary>
        ///     SelectedDatabase
        /// </summary>
        protected override IDatabase SelectedDatabase =>
            _selectedDatabase ??= new LegacyWinspiroProDatabase(ImportFileChoiceResult.FullPath,
                "22754777.winspiroPRO", ValneviaFilePaths.ValneviaSpiroImportPendingPath);

        /// <summary>
        ///     CheckCommand
        /// </summary>
        /// <value>The button command.</value>
        public new SimpleCommand CheckCommand => new SimpleCommand(() =>
        {
            // Each press flips the flag, which through the setter also rewrites the stored
            // setting.
            DoNotAskAgain = !DoNotAskAgain;
        });

        /// <summary>
        /// The cast holds because SelectedDatabase only ever creates this type; its first access
        /// builds the database from ImportFileChoiceResult.FullPath, so the file choice must be in
        /// place by then, and later accesses return the cached instance.
        /// </summary>
        private LegacyWinspiroProDatabase WspDatabase => (LegacyWinspiroProDatabase)SelectedDatabase;

        /// <summary>
        ///     Gets or sets the unit of work.
        /// </summary>
        /// <value>The main unit of work.</value>
        public IGroupUnitOfWork GroupWorkerService { get; set; } =
            DrataRaDependencyInjector.Instance.Resolve<IGroupUnitOfWork>();

        /// <summary>
        ///     Gets or sets the unit of work.
        /// </summary>
        /// <value>The main unit of work.</value>
        public IRiskFactorsUnitOfWork RiskFactorWorkerService { get; set; } =
            DrataRaDependencyInjector.Instance.Resolve<IRiskFactorsUnitOfWork>();

        /// <summary>
        /// The tag is copied first because the base method calls OnPacketCorrectlySaved, which
        /// writes it to the pending file. After the base has saved and stripped the packet, the
        /// large object heap is set to compact on the next collection and a full collection is
        /// forced, so each packet's freed curve data is reclaimed before the next packet is taken.
        /// </summary>
        protected override async Task HandlePacket(DatabasePacket currPacket)
        {
            WinspiroDbTagName = currPacket.WinspiroDbTagName;
            await base.HandlePacket(currPacket);
            GCSettings.LargeObjectHeapCompactionMode =
                GCLargeObjectHeapCompactionMode.CompactOnce; // Compaction on Garbage Collection
            GC.Collect();
        }

        protected override void OnPacketCorrectlySaved(DatabasePacket currPacket)
        {
            base.OnPacketCorrectlySaved(currPacket);
            // The packet id written here is where a resumed import restarts; both ids are stored
            // as strings.
            var currPatientId = currPacket.LastPatientId.ToString();
            var packetId = currPacket.PacketId.ToString();
            CreateUpdateImportPendingFile(currPatientId, packetId, WinspiroDbTagName);
        }

        protected override void OnImportSuccessful()
        {
            base.OnImportSuccessful();
            // Reached on a thread pool thread, since the base runs it through Task.Run; the
            // pending row is removed in the background and this method does not wait for it.
            DeletePendingImport(WinspiroDbTagName);
            SettingService.UpdateSettingAsync(SettingKey.Ask_For_WinspiroPro_Legacy_Database_Import, false, false);
        }

        /// <summary>
        ///     Starts the operation.
        /// </summary>
        internal new async Task StartOperation(bool withPopUp = true)
        {
            WspDatabase.OnDatabaseGetPassword += OnDatabaseGetPassword;

            // Entries that are null or have a null Description are dropped; both lists are
            // assigned before the base call starts reading, so the database has them for every
            // packet.
            var groups = await GroupWorkerService.GetAll<Group>();
            groups = groups.Where(g => g != null && g.Description != null).ToList();

            var riskFactors = await RiskFactorWorkerService.GetAll<RiskFactor>();
            riskFactors = riskFactors.Where(rf => rf != null && rf.Description != null).ToList();

            WspDatabase.MspGroups = groups;
            WspDatabase.MspRiskFactors = riskFactors;

            // The base subscribes the import events, starts the consumer loop and then starts
            // reading.
            await base.StartOperation(withPopUp);
        }

        private void OnDatabaseGetPassword(object sender, DatabaseGetPassword e)
        {
        }

        /// <summary>
        ///     Aggiorno il file xml che memorizza lo start del prossimo pacchetto da importare perche' se interrompo l'import
        ///     puntando all'ultimo pacchetto riempito quest'ultimo
        ///     viene scartato perche' potrebbe essere mancante perche' 'mentre-importo-pc-si-fermato'.
        /// </summary>
        /// <param name="idPatient">Last id_patient that has been imported</param>
        /// <param name="packetId">The packetId on which to restart the import</param>
        /// <param name="winspiroDBtagName">formattata come 22754777.winspiroPRO</param>
        private static void CreateUpdateImportPendingFile(string idPatient, string packetId, string winspiroDBtagName)
        {
            // Reads the whole pending file, changes one row and rewrites it. An existing file is
            // assumed to have its table first, with columns in the order created below, because
            // updates write columns 1 and 2 by position. Example: a row for tag T holding patient
            // 80 and packet 3 becomes 120 and 7 after a packet with those ids is saved, while
            // ImportDate keeps its first value.
            string path = ValneviaFilePaths.ValneviaSpiroImportPendingPath;

            using DataSet importDS = new DataSet();

            if (File.Exists(path) == true)
            {
                importDS.ReadXml(path);

                DataTable importDT = importDS.Tables[0];
                // Single quotes in the tag are doubled so the tag stays a literal inside the
                // filter expression; a null tag gives an empty literal.
                var dr = importDT.Select("DatabaseName='" + winspiroDBtagName?.Replace("'", "''") + "'");

                // No row for this tag yet: a new one is appended, so several databases can be
                // pending at the same time.
                if (dr.Length == 0)
                {
                    DataRow row = importDT.NewRow();
                    row["DatabaseName"] = winspiroDBtagName;
                    row["ID_patient"] = idPatient;
                    row["StartPacketID"] = packetId;
                    row["ImportDate"] = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString();

                    importDT.Rows.Add(row);
                    importDT.AcceptChanges();
                }
                else
                {
                    // If the same tag appears more than once, every matching row is updated.
                    foreach (var dataRow in dr)
                    {
                        dataRow[1] = idPatient;
                        dataRow[2] = packetId;
                    }

                    importDT.AcceptChanges();
                }

                importDT.WriteXml(path);
            }
            else
            {
                // No file yet: the schema is built from scratch, and this column order is what the
                // index-based update above depends on.
                DataTable importDT = importDS.Tables.Add("Import");

                importDT.Columns.Add("DatabaseName");
                importDT.Columns.Add("ID_patient");
                importDT.Columns.Add("StartPacketID");
                importDT.Columns.Add("ImportDate");

                DataRow row = importDT.NewRow();
                row["DatabaseName"] = winspiroDBtagName;
                row["ID_patient"] = idPatient;
                row["StartPacketID"] = packetId;
                row["ImportDate"] = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString();

                importDT.Rows.Add(row);

                importDT.WriteXml(path);
            }
        }

        public static void DeletePendingImport(string winspiroDbTagName)
        {
            string path = ValneviaFilePaths.ValneviaSpiroImportPendingPath;

            // The work runs on the thread pool and the returned task is discarded, so callers
            // continue before the file has been rewritten.
            _ = Task.Run(() =>
            {
                if (File.Exists(path))
                {
                    using DataSet importDataSet = new DataSet();

                    importDataSet.ReadXml(path);

                    var importDataTable = importDataSet.Tables[0];
                    var selectedRows = importDataTable.Select("DatabaseName='" + winspiroDbTagName?.Replace("'", "''") + "'");

                    foreach (var dataRow in selectedRows)
                    {
                        dataRow.Delete();
                    }

                    importDataTable.AcceptChanges();

                    // Removing the last pending row deletes the file, so a missing file means no
                    // import is pending.
                    if (importDataTable.Rows.Count == 0)
                        File.Delete(path);
                    else
                        importDataTable.WriteXml(path);
                }
            });
        }
    }
}
