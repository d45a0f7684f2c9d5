/*
 * Event argument types for archive parsing results: one for a finished archive with its record
 * count, one for each parsed session, and one for progress. Each sets its values once in the
 * constructor and exposes them read-only. Any exception passed in is carried next to the result.
 */
using BradeRio;

namespace SymeTro
{
    public class ArchiveParsingCompleteArgs : EventArgs
    {
        public ArchiveParsingCompleteArgs(Archive archive, int NumOfRecords, Exception e)
        {
            this._archive = archive;
            this._numOfRecords = NumOfRecords;
            this._exception = e;
        }
        private Archive _archive;
        public Archive Archive { get { return this._archive; } }
        private int _numOfRecords;
        public int NumOfRecords { get { return this._numOfRecords; } }

        private Exception _exception;
        public Exception Exception { get { return this._exception; } }

    }

    public class ArchiveSessionParsedArgs : EventArgs
    {
        public ArchiveSessionParsedArgs(Session session, Exception e)
        {
            this._session = session;
            this._exception = e;
        }
        private Session _session;
        public Session Session { get { return this._session; } }

        private Exception _exception;
        /// <summary>
        /// Spelled in lower case here, unlike Exception on the archive-complete args, so handlers
        /// must use this spelling.
        /// </summary>
        public Exception exception { get { return this._exception; } }


    }

    public class ArchiveParsingProgressArgs : EventArgs
    {
        public ArchiveParsingProgressArgs(int value)
        {
            this.value = value;
        }
        private int value;
        public int Value { get { return value; } }
    }
}
