/*
 * Serializable entity pairing a URL string with an integer session id.
 */
using System;

namespace BradeRio
{
    [Serializable]
    public class OmnidocSession: BaseModel
    {
        public string Url { get; set; }
        public int SessionId { get; set; }
    }
}
