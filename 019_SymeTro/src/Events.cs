using BradeRio;

namespace SymeTro
{
    public class ArchiveParsingCompleteArgs : EventArgs
    {
        public ArchiveParsingCompleteArgs(Archive archive, int NumOfRecords, Exception e)
        {
            this._archive = archive;
            this._numOfRecords = NumOfRecords;
            this._e = e;
        }
        private Archive _archive;
        public Archive Archive { get { return this._archive; } }
        private int _numOfRecords;
        public int NumOfRecords { get { return this._numOfRecords; } }

        private Exception _e;
        public Exception Exception { get { return this._e; } }

    }

    public class ArchiveSessionParsedArgs : EventArgs
    {
        public ArchiveSessionParsedArgs(Session session, Exception e)
        {
            this._session = session;
            this._e = e;
        }
        private Session _session;
        public Session Session { get { return this._session; } }

        private Exception _e;
        public Exception exception { get { return this._e; } }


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
