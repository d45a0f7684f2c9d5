/*
 * Builds exporter error messages by putting a fixed text for the error category in front of an
 * optional detail message. The combined text goes to the ArgumentException base together with the
 * argument name and inner exception.
 */
namespace ZalvaZa.Services
{
    /// <summary>
    /// Represents errors that occur during <see cref="MellaLorer{TDestination}"/>
    /// classes instances execution.
    /// </summary>
    public class MellaLoringException : ArgumentException
    {
        /// <summary>
        /// The message is built in a static helper because the base constructor call runs before
        /// any instance code.
        /// </summary>
        public MellaLoringException(string? message, string? argument, Exception? innerException, ExportingExceptionCategory exportingExceptionCategory)
            : base(GetMessage(message, exportingExceptionCategory), argument, innerException) { }

        static string GetMessage(string? message, ExportingExceptionCategory exportingExceptionCategory)
        {
            // Each listed category maps to a text prefixed by its format (ATS, HL7, CSV, GDT); an
            // unlisted category value throws NotImplementedException, so constructing the
            // exception itself fails.
            var categoryMessage = exportingExceptionCategory switch
            {
                ExportingExceptionCategory.None => "Uncategorizable error.",
                ExportingExceptionCategory.ATS_NotSessionSpiro => "ATS: unexpected not spirometry session error.",
                ExportingExceptionCategory.ATS_NotTrialSpiro => "ATS: unexpected not spirometry trial error.",
                ExportingExceptionCategory.ATS_SpirometryDetailsIsNull => "ATS: unexpected spirometry value set to null value error.",
                ExportingExceptionCategory.ATS_TrialDeviceIsNull => "ATS: unexpected trial device value set to null value error.",
                ExportingExceptionCategory.ATS_SessionPatientDetailsNull => "ATS: unexpected session patient details value error.",
                ExportingExceptionCategory.ATS_GenericFieldInvalidValue => "ATS: generic field invalid value error.",
                ExportingExceptionCategory.HL7_PatientDetailsIsNull => "HL7: unexpected session patient details value error.",
                ExportingExceptionCategory.ATS_NotParameterSpiro => "ATS: unexpected not spirometry parameter error.",
                ExportingExceptionCategory.ATS_ParamaterMeasuredValueError => "ATS: parameter measured value error.",
                ExportingExceptionCategory.ATS_TrailMalformedSlowDataFilled => "ATS: malformed trial data error.",
                ExportingExceptionCategory.ATS_TrailMalformedPredictedValues => "ATS: malformed predicted values error.",
                ExportingExceptionCategory.CSV_patientIdNull => "CSV: session without patient error.",
                ExportingExceptionCategory.GDT_NotSessionSpiro => "GDT: unexpected not spirometry session error.",
                ExportingExceptionCategory.GDT_SpirometryDetailsIsNull => "GDT: unexpected spirometry value set to null value error.",
                _ => throw new NotImplementedException()
            };

            // A null or empty detail yields the category text alone; otherwise a single space
            // joins them, e.g. CSV_patientIdNull with "id 7" gives "CSV: session without patient
            // error. id 7".
            return string.IsNullOrEmpty(message) ? categoryMessage : $"{categoryMessage} {message}";
        }
    }
}
