using SyviVia.Enums;
using BradeRio;
using System;

namespace SyviVia.AdditionalModels
{
    /// <summary>
    /// Class for ArtiQ01 request
    /// </summary>
    public class ArtiQ01Request : BaseModel
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ArtiQ01Request()
        {
        }

        /// <summary>
        /// Full constructor
        /// </summary>
        /// <param name="type">Type of request</param>
        /// <param name="pid">Id of the patient</param>
        /// <param name="sessionId">Id of the session</param>
        /// <param name="requestDate">Date of request</param>
        /// <param name="report">String to store relevant log</param>
        public ArtiQ01Request(ArtiQ01RequestType type, string pid, int sessionId, DateTime requestDate, string report)
        {
            Type = type;
            Pid = pid;
            SessionId = sessionId;
            RequestDate = requestDate;
            Report = report;
        }

        /// <summary>
        /// Short constructor
        /// Date of request will be set to current one
        /// </summary>
        /// <param name="type">Type of request</param>
        /// <param name="pid">Id of the patient</param>
        /// <param name="sessionId">Id of the session</param>
        /// <param name="report">String to store relevant log</param>
        public ArtiQ01Request(ArtiQ01RequestType type, string pid, int sessionId, string report) : this(type, pid, sessionId, DateTime.Now, report) { }

        /// <summary>
        /// Session id of the spirometry
        /// </summary>
        public int SessionId { get; set; }

        /// <summary>
        /// Patient id
        /// </summary>
        public string Pid { get; set; }

        /// <summary>
        /// Report of the server
        /// </summary>
        public string Report { get; set; }

        /// <summary>
        /// Type of request
        /// </summary>
        public ArtiQ01RequestType Type { get; set; }

        /// <summary>
        /// Date of request
        /// </summary>
        public DateTime RequestDate { get; set; }
    }
}
