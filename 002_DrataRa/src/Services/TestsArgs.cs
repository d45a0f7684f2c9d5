/*
 * Holds two plain data types for test events. TrialManipulationArgs is mutable, and
 * IsBroncoChallenge is set only through its property. RealTimeTestStatusArgs is read-only after
 * construction.
 */
using BradeRio;

namespace DrataRa.Services
{
    public class TrialManipulationArgs
    {
        public TrialManipulationArgs() { }

        public TrialManipulationArgs(bool isAcceptable, bool isPost, int sessionId)
        {
            IsAcceptable = isAcceptable;
            IsPost = isPost;
            SessionId = sessionId;
        }

        public bool IsAcceptable { get; set; }
        public bool IsPost { get; set; }
        public int SessionId { get; set; }
        public bool IsBroncoChallenge { get; set; }
    }

    public class RealTimeTestStatusArgs
    {
        public RealTimeTestStatusArgs(bool isInExecution, TrialTypeCode trialType)
        {
            IsInExecution = isInExecution;
            TrialType = trialType;
        }

        /// <summary>
        /// Constructor for calibration
        /// </summary>
        public RealTimeTestStatusArgs(bool isInExecution, bool isCalibration) : this(isInExecution, new TrialTypeCode())
        {
            // The chained call sets TrialType to the default TrialTypeCode value before
            // IsCalibration is stored.
            IsCalibration = isCalibration;
        }

        public bool IsInExecution { get; }
        public TrialTypeCode TrialType { get; }
        public bool IsCalibration { get; }
    }
}
