/*
 * Records a second-opinion request tied to a session and a request id. It carries the opinion
 * text, a consent flag, a status and the time of the last state change.
 */
#pragma warning disable CS8618
using SyviVia.Enums;
using SyviVia.Interfaces;
using BradeRio;
using System;

namespace SyviVia.AdditionalModels
{
    public class SecondOpinion : BaseModel 
    {
        public SecondOpinion(int sessionId, string secondOpinionText, bool consentRequested, DateTime lastStateTransitionDate, SecondOpinionRequestStatus status, int requestId)
        {
            SessionId = sessionId;
            SecondOpinionText = secondOpinionText;
            ConsentRequested = consentRequested;
            LastStateTransitionDate = lastStateTransitionDate;
            Status = status;
            RequestId = requestId;
        }

        /// <summary>
        /// Starts a request with empty text, consent requested set to true, the current local time
        /// and status NoStatus, whose value is 99.
        /// </summary>
        public SecondOpinion(int sessionId, int requestId) : this(sessionId, string.Empty, true, DateTime.Now, SecondOpinionRequestStatus.NoStatus, requestId) { }

        public int SessionId { get; set; }
        public int RequestId { get; set; }
        public string SecondOpinionText { get; set; } 
        public bool ConsentRequested { get; set; }
        public DateTime LastStateTransitionDate { get; set; }
        public SecondOpinionRequestStatus Status { get; set; }   
    }
}
