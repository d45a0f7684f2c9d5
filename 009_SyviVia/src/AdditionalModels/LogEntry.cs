using SyviVia.Enums;
using BradeRio;
using System;

namespace SyviVia.AdditionalModels
{
    /// <summary>
    /// Class to hold log entries
    /// </summary>
    public class LogEntry : BaseModel
    {
        /// <summary>
        /// Category of the log entry
        /// </summary>
        public LogCategory Category { get; set; }
        
        /// <summary>
        /// SubCategory of the log entry
        /// </summary>
        public LogSubCategory SubCategory { get; set; }
        
        /// <summary>
        /// Action performed
        /// </summary>
        public LogAction? LogAction { get; set; }
        
        /// <summary>
        /// Values for the log, normally stored as JSON
        /// </summary>
        public string? Values { get; set; }
        
        /// <summary>
        /// Textual description of the Log
        /// </summary>
        public string? Description { get; set; }
    }
}
