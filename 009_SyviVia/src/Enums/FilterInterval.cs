using System;

namespace SyviVia.Enums
{
    /// <summary>
    /// Enum to filter the list of sessions in the session list
    /// </summary>
    public enum FilterInterval
    {
        LastWeek = 0,
        LastMonth = 1,
        Last6Months = 2,
        LastYear = 3
    }
}
