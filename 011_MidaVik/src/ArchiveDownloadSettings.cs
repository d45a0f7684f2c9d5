/*
 * Holds how one archive retrieval's progress bar is split among the download, parsing and
 * finalize-parsing phases, and maps a phase's own progress onto the overall scale. The constructor
 * checks the three shares together and keeps them only if they sum to 100. The static helper is
 * used per phase: pass that phase's share and the overall value reached when it starts.
 */
namespace MidaVik
{
    internal class ArchiveDownloadSettings
    {
        private int _dwnldTimeAgainstTotalTime;
        private int _parsingTimeAgainstTotalTime;
        private int _finalizeparsingTimeAgainstTotalTime;

        /// <summary>
        /// The three shares are checked only as a set, so individual values are not range-checked,
        /// and negatives are kept if the total is 100. For example, 50, 30 and 30 sum to 110, so
        /// all three are replaced by 70, 5 and 25.
        /// </summary>
        internal ArchiveDownloadSettings(int DownloadTimeInPercentage,int ParsingTimeInPercentage,int FinalizeParsingInPercentage)
        {
            _dwnldTimeAgainstTotalTime = DownloadTimeInPercentage;
            _parsingTimeAgainstTotalTime = ParsingTimeInPercentage;
            _finalizeparsingTimeAgainstTotalTime = FinalizeParsingInPercentage;
            if (_dwnldTimeAgainstTotalTime + _parsingTimeAgainstTotalTime + _finalizeparsingTimeAgainstTotalTime != 100)
            {
                _dwnldTimeAgainstTotalTime = 70;
                _parsingTimeAgainstTotalTime = 5;
                _finalizeparsingTimeAgainstTotalTime = 25;
            }
        }

        internal int DownloadTimeInPercentage
        {
            get { return _dwnldTimeAgainstTotalTime; }
        }

        internal int ParsingTimeInPercentage
        {
            get { return _parsingTimeAgainstTotalTime; }
        }

        internal int FinalizeParsingTimeInPercentage
        {
            get { return _finalizeparsingTimeAgainstTotalTime; }
        }

        /// <summary>
        /// Adds StartValue to localProgressVal scaled by PercOfGlobal/100, and the int cast drops
        /// any fraction. When local progress runs from 0 to 100, the result runs from StartValue to
        /// StartValue + PercOfGlobal. For example, local 40 with share 25 starting at 75 gives 75 +
        /// 40 × 0.25 = 85.
        /// </summary>
        internal static int GetGlobalProgressVal(int localProgressVal,int PercOfGlobal, int StartValue)
        {
            double factorValue = PercOfGlobal * .01;
            return (int)(StartValue + localProgressVal * factorValue);
        }
    }

    public class GetArchiveCompleteArgs : System.EventArgs
    {
        public GetArchiveCompleteArgs(BradeRio.Archive archive,int NumOfRecords, System.Exception e)
        {
            Archive = archive;
            this.NumOfRecords = NumOfRecords;
            Exception = e;
        }

        public BradeRio.Archive Archive { get; }

        public int NumOfRecords { get; }

        public System.Exception Exception { get; }
    }

    public class GetArchiveSessionParsedArgs : System.EventArgs
    {
        public GetArchiveSessionParsedArgs(BradeRio.Session session, System.Exception e)
        {
            Session = session;
            Exception = e;
        }

        public BradeRio.Session Session { get; }

        public System.Exception Exception { get; }
    }

    public class GetArchiveProgressArgs : System.EventArgs
    {
        public GetArchiveProgressArgs(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
