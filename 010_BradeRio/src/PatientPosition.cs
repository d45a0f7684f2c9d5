/*
 * Patient posture during a test; Not_Specified = 0 is the default value.
 */
namespace BradeRio;

public enum PatientPosition
    {
        Not_Specified = 0,

        Standing = 1,

        Sitting = 2,

        Supine = 3
    }
