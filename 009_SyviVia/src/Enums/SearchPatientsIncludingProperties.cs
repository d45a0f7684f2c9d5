/*
 * Flags enum whose values combine bitwise, so 3 means both GroupDescription and PatientCode.
 */
using System;

namespace SyviVia.Enums
{
    [Flags]
    public enum SearchPatientsIncludingProperties : byte
    {
        None = 0,
        GroupDescription = 1,
        PatientCode = 2
    }
}
