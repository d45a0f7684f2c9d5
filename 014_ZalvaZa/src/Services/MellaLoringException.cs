namespace ZalvaZa.Services
{
    /// <summary>
    /// Specifies the exporting error category.
    /// </summary>
    public enum ExportingExceptionCategory
    {
        None,
        ATS_NotSessionSpiro,
        ATS_NotTrialSpiro,
        ATS_SpirometryDetailsIsNull,
        ATS_TrialDeviceIsNull,
        ATS_SessionPatientDetailsNull,
        ATS_GenericFieldInvalidValue,
        HL7_PatientDetailsIsNull
    }

    /// <summary>
    /// Represents errors that occur during <see cref="MellaLorer{TDestination}"/>
    /// classes instances execution.
    /// </summary>
    public class MellaLoringException : ArgumentException
    {
        public MellaLoringException(string? message, string? argument, Exception? innerException, ExportingExceptionCategory exportingExceptionCategory)
            : base(GetMessage(message, exportingExceptionCategory), argument, innerException) { }

        static string GetMessage(string? message, ExportingExceptionCategory exportingExceptionCategory)
        {
            var ret = exportingExceptionCategory switch
            {
                ExportingExceptionCategory.None => "Uncategorizable error.",
                ExportingExceptionCategory.ATS_NotSessionSpiro => "ATS: unexpected not spirometry session error.",
                ExportingExceptionCategory.ATS_NotTrialSpiro => "ATS: unexpected not spirometry trial error.",
                ExportingExceptionCategory.ATS_SpirometryDetailsIsNull => "ATS: unexpected spirometry value set to null value error.",
                ExportingExceptionCategory.ATS_TrialDeviceIsNull => "ATS: unexpected trial device value set to null value error.",
                ExportingExceptionCategory.ATS_SessionPatientDetailsNull => "ATS: unexpected session patient details value error.",
                ExportingExceptionCategory.ATS_GenericFieldInvalidValue => "ATS: generic field invalid value error.",
                ExportingExceptionCategory.HL7_PatientDetailsIsNull => "HL7: unexpected session patient details value error.",
                _ => throw new NotImplementedException()
            };

            return ret;
        }
    }
}
