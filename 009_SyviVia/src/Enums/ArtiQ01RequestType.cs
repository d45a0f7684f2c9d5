using System;

namespace SyviVia.Enums
{
    /// <summary>
    /// Type of request served by ArtiQ01Request
    /// </summary>
    public enum ArtiQ01RequestType : byte
    {
        /// <summary>
        /// Request to generate Interpretation
        /// </summary>
        Interpretation,

        /// <summary>
        /// Request to generate QualityPre
        /// </summary>
        QualityPre,

        /// <summary>
        /// Request to generate QualityPost
        /// </summary>
        QualityPost,

        /// <summary>
        /// Request to generate All analyses
        /// </summary>
        AllAnalyses,

        /// <summary>
        /// Marks a session whose analyses are closed
        /// </summary>
        ClosedSession
    }
}
