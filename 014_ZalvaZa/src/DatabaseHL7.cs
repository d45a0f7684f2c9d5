/*
 * Imports HL7 text from SourceHl7String on a background task and reports every stage through
 * events. The text is cut into MSH-led messages, ten messages form a packet, and HL7Importer turns
 * each packet into an archive that is raised with progress. StopImport sets a flag that the loop
 * checks before each packet. All events pass through RaiseEvent, so handlers run on the context
 * captured in StartImport.
 */
using ZalvaZa.HL7;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ZalvaZa
{
    public class DatabaseHL7 : IDatabase
    {
        /// <summary>
        /// Set by StopImport and read only at the top of each packet iteration, so a packet already
        /// being converted still finishes before the loop reports StoppedByUser.
        /// </summary>
        private bool stopped;

        /// <summary>
        /// Captured in StartImport; when set, RaiseEvent marshals handlers onto it, otherwise they
        /// run on whichever thread raises them.
        /// </summary>
        private System.Threading.SynchronizationContext syncContext;

        public event EventHandler<DatabaseImportStartInfo> OnDatabaseImportStart;
        public event EventHandler<DatabaseImportCompleteInfo> OnDatabaseImportComplete;
        public event EventHandler<DatabaseImportProgressArgs> OnDatabaseImportProgress;
        public event EventHandler<DatabasePacket> OnDatabasePacketImported;
        public event EventHandler<DatabasePacketProgress> OnDatabasePacketProgress;
        public event EventHandler<DatabaseImportStoppedAtStart> OnDatabaseImportStoppedAtStart;

        public string SourceHl7String { get; set; }
 
        public void StartImport()
        {
            syncContext = System.Threading.SynchronizationContext.Current;

            // This check runs synchronously, so for null or empty text the
            // OnDatabaseImportStoppedAtStart handlers run before StartImport returns, and no start
            // or completion event follows.
            if (string.IsNullOrEmpty(SourceHl7String))
            {
                NotifyErrorInString();
                return;
            }
            Task.Run(() =>
            {

                List<string[]> packets;
                Exception caughtException = null;
                // Text with no MSH anywhere is reported the same way as empty text, but from the
                // task thread.
                if (!SourceHl7String.Contains("MSH"))
                {
                    NotifyErrorInString();
                    return;
                }
                try
                {
                    // The lookahead splits before every MSH without removing it, so each piece
                    // begins with its header; text before the first MSH forms a leading piece that
                    // is dropped only when empty. Chunk(10) then groups pieces, e.g. 25 messages
                    // give packets of 10, 10 and 5.
                    packets = System.Text.RegularExpressions.Regex.Split(SourceHl7String, @"(?=MSH)").Where(s => s != string.Empty).Chunk(10).ToList();
                }
                catch
                {
                    NotifyErrorInString();
                    return;
                }
                DatabaseImportStartInfo importStartParam = new DatabaseImportStartInfo("", 0, 0, packets.Count, 0, 0);
                this.RaiseEvent(OnDatabaseImportStart, importStartParam);
                int importedPatientsCount=0, importedTrialsCount=0, importedPacketsCount=0;
                for (int p = 0; p < packets.Count; p++)
                {

                    IEnumerable<string> currentPacket = packets[p];
                    if (stopped)
                    {
                        DatabaseImportCompleteInfo importCompleteParam1 = new DatabaseImportCompleteInfo(
                            ImportStatus.StoppedByUser, importedPatientsCount, importedTrialsCount, importedPacketsCount, caughtException);


                        this.RaiseEvent(OnDatabaseImportComplete, importCompleteParam1);
                        return;
                    }
                    using HL7Importer importer = new(string.Join(Environment.NewLine, currentPacket));
                    try
                    {
                        var patients = importer.ConvertToPatients(out int subjectsCount);
                        BradeRio.Archive archive = new();
                        foreach (var patient in patients)
                        {
                            // A patient with no sessions goes to PatientsWithoutSessions; any
                            // other patient contributes only its sessions to the archive.
                            if (patient.Sessions.Count == 0)
                            {
                                archive.PatientsWithoutSessions.Add(patient);
                                continue;
                            }
                            foreach (var session in patient.Sessions)
                                archive.Sessions.Add(session);
                        }
                        // Counts accumulate over packets, but Distinct removes repeats only within
                        // the current packet.
                        importedPatientsCount += patients.Distinct().Count();
                        importedTrialsCount += archive.Sessions.SelectMany(s => s.Trials).Distinct().Count();
                        importedPacketsCount += 1;
                       

                        DatabasePacket databasePacketParam = new DatabasePacket(
                               archive, 0, importedPacketsCount, 0, 0, p == 0, p == packets.Count - 1, "");
                        this.RaiseEvent(OnDatabasePacketImported, databasePacketParam);

                        // Integer division: with 3 packets the percentages are 33, 66 and 100.
                        var percent = (p + 1) * 100 / packets.Count;
                        DatabaseImportProgressArgs progressArgs = new(percent);
                        DatabasePacketProgress packetProgressArgs = new(percent);
                        RaiseEvent(OnDatabaseImportProgress, progressArgs);
                        RaiseEvent(OnDatabasePacketProgress, packetProgressArgs);
                    }
                    catch (Exception ex)
                    {
                        // A failing packet is skipped without counting it or raising its packet
                        // and progress events; only the latest exception is kept and passed to the
                        // completion event.
                        caughtException = ex;
                        continue;
                    }

                }

                DatabaseImportCompleteInfo importCompleteParam = new DatabaseImportCompleteInfo(
                    ImportStatus.CompleteSuccefully, importedPatientsCount, importedTrialsCount, importedPacketsCount, caughtException);
                this.RaiseEvent(OnDatabaseImportComplete, importCompleteParam);
            });
        }

        public void StopImport()
        {
            stopped = true;
        }

        private void NotifyErrorInString()
        {
            var lArgs = new DatabaseImportStoppedAtStart(new Hl7SourceException(SourceHl7String));
            this.RaiseEvent(OnDatabaseImportStoppedAtStart, lArgs);
        }
        /// <summary>
        /// SynchronizationContext.Send is synchronous, so the worker waits until the handler has
        /// run on the captured context; with no context the handler runs on the current thread. The
        /// handlers invoked are those subscribed when RaiseEvent was called.
        /// </summary>
        private void RaiseEvent<T>(EventHandler<T> eventHandler, T arguments)
        {
            if (syncContext != null)
            {
                syncContext.Send(
                    c => eventHandler?.Invoke(this, arguments),
                    null);
                return;
            }
            eventHandler?.Invoke(this, arguments);
        }
    }
}
