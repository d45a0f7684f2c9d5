using System;

namespace ZalvaZa
{
    /// <summary>
    /// This class is an exception that should be used when the source Hl7 cannot be parsed by HL7SourceManager.
    /// It contains also the source Hl7 string, to ease recognition of the bad string.
    /// </summary>
    public class Hl7SourceException : Exception
    {
        /// <summary>
        /// To create a new instance of Hl7SourceException.
        /// </summary>
        /// <param name="sourceHl7String">The Hl7 string that is not recognized.</param>
        public Hl7SourceException(string sourceHl7String)
        {
            SourceHl7String = sourceHl7String;
        }

        /// <summary>
        /// Return the source Hl7 string.
        /// </summary>
        public string SourceHl7String { get; }
    }
}
