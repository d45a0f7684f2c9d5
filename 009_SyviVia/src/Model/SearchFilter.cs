using System;
using System.Collections.Generic;
using System.Linq;

namespace SyviVia.Model
{
    /// <summary>
    /// Criteria of a session search: patients or patient groups, test kinds and a date range.
    /// </summary>
    public class SearchFilter
    {
        public IEnumerable<int> PatientIds { get; set; } = new List<int>();
        public IEnumerable<int> PatientGroupIds { get; set; } = new List<int>();
        public string TextSearch { get; set; }

        public bool IsFVCPre { get; set; }
        public bool IsFVCPost { get; set; }
        public bool IsVCPre { get; set; }
        public bool IsVCPost { get; set; }
        public bool IsOximetry { get; set; }

        public DateTime? DateMin { get; set; }
        public DateTime? DateMax { get; set; }

        /// <summary>
        /// True when any criterion is set, so the search has to filter the results.
        /// </summary>
        public bool IsResultFilters =>
            IsFVCPre || IsFVCPost || IsVCPre || IsVCPost || IsOximetry
            || DateMin.HasValue || DateMax.HasValue
            || !string.IsNullOrEmpty(TextSearch) || PatientIds.Any() || PatientGroupIds.Any();
    }
}
