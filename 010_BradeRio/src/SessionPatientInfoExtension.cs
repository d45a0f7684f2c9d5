/*
 * Copies the linked patient into a new PatientDetails snapshot. Without a patient, the existing
 * details are left untouched.
 */
namespace BradeRio
{
    public static class SessionPatientInfoExtension
    {
        public static void FillSessionInfoFromPatient(this Session session)
        {
            if (session.Patient != null)
            {
                session.PatientDetails = new PatientDetails(session.Patient);
            }
        }
    }
}
