/*
 * Enumerations for protocol providers, exported ids, XML source types, import outcomes and export
 * error categories; XmlType repeats DatabaseType's names and values.
 */
namespace ZalvaZa
{
    public enum ProtocolSpecificProvider { None, Norav}

    public enum ProtocolExportedMainId { Code, InteroperabilityId}

    public enum XmlType { LegacyWinspiroPRO = 1, NDD = 2, Cosmed = 3, MicroMedical = 4, MidMark = 5 };

    /// <summary>
    /// XmlNDD ends an import with StoppedByUser, StoppedByError or CompleteSuccefully; None is the
    /// zero default.
    /// </summary>
    public enum ImportStatus { None = 0, Started = 1, CompleteSuccefully = 2, StoppedByError = 3, StoppedByUser = 4, InvalidPasswordBoundary = 5 };

    // Description of the error during the exporting
    public enum ExportingExceptionCategory
    {
        /// <summary>
        /// Only None is numbered; the rest count up from 1 in declaration order, so inserting a
        /// member renumbers those after it.
        /// </summary>
        None = 0,
        ATS_NotSessionSpiro,
        ATS_NotTrialSpiro,
        ATS_NotParameterSpiro,
        ATS_SpirometryDetailsIsNull,
        ATS_TrialDeviceIsNull,
        ATS_SessionPatientDetailsNull,
        ATS_ParamaterMeasuredValueError,
        ATS_GenericFieldInvalidValue,
        ATS_TrailMalformedSlowDataFilled,
        ATS_TrailMalformedPredictedValues,
        CSV_patientIdNull,
        GDT_NotSessionSpiro,
        GDT_SpirometryDetailsIsNull,
        HL7_PatientDetailsIsNull
    }
}
