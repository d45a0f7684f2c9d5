/*
 * Importer contract: callers subscribe to start, progress, per-packet, completion and
 * stopped-at-start events, then call StartImport, and StopImport to request a stop.
 */
using System;

namespace ZalvaZa
{
    public interface IDatabase
    {
        event EventHandler<DatabaseImportStartInfo> OnDatabaseImportStart;

        event EventHandler<DatabaseImportCompleteInfo> OnDatabaseImportComplete;

        event EventHandler<DatabaseImportProgressArgs> OnDatabaseImportProgress;

        event EventHandler<DatabasePacket> OnDatabasePacketImported;

        event EventHandler<DatabasePacketProgress> OnDatabasePacketProgress;

        event EventHandler<DatabaseImportStoppedAtStart> OnDatabaseImportStoppedAtStart;

        void StartImport();
        void StopImport();
    }
}
