/*
 * Implements IDatabase by exposing the shared set of import events and running the parse away from
 * the caller. StartImport first stores the caller's synchronization context in mContext, then
 * starts a dedicated thread on ParseDatabaseOnOtherThread with a null argument, so StartImport
 * returns at once.
 */
using ZalvaZa.HL7;
using System;
using System.Threading;

namespace ZalvaZa
{
    public class CosemdDatabase : IDatabase
    {
        /// <summary>
        /// Null when StartImport is called from a thread with no synchronization context, such as a
        /// thread-pool or console thread.
        /// </summary>
        private SynchronizationContext mContext;

        #region Initialization

        public event EventHandler<DatabaseImportStartInfo> OnDatabaseImportStart;
        public event EventHandler<DatabaseImportCompleteInfo> OnDatabaseImportComplete;
        public event EventHandler<DatabaseImportProgressArgs> OnDatabaseImportProgress;
        public event EventHandler<DatabasePacket> OnDatabasePacketImported;
        public event EventHandler<DatabasePacketProgress> OnDatabasePacketProgress;
        public event EventHandler<DatabaseGetInformations> OnDatabaseGetInformations;
        public event EventHandler<DatabaseGetPassword> OnDatabaseGetPassword;
        public event EventHandler<DatabaseImportStoppedAtStart> OnDatabaseImportStoppedAtStart;
        #endregion

        internal CosemdDatabase() { }

        #region Operators
        public void StartImport()
        {
            mContext = SynchronizationContext.Current;
            // A Thread created this way is a foreground thread, so while it runs it keeps the
            // process from exiting.
            Thread thread = new Thread(ParseDatabaseOnOtherThread);
            thread.Start(null);
        }
        public void StopImport()
        { }
        #endregion
        #region Protected Methods
        private void ParseDatabaseOnOtherThread(object parameter)
        {
        }

        #endregion
    }
}
