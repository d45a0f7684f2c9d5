/*
 * Lists the roles a user can hold, each backed by a fixed integer that COM clients also see.
 */
namespace ELLERA
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public enum UserRole
    {
        Guest,
        PracticeManager,
        OfficeManager,
        PrincipalDoctor,
        PracticeNurse = 5,
        SeniorReceptionist=6,
        /// <summary>
        /// The explicit 4 fills the gap after PrincipalDoctor (3), so numeric order differs from
        /// declaration order while all values stay unique.
        /// </summary>
        EmployeeDoctor = 4,
        Receptionist = 7,
        /// <summary>
        /// Values continue implicitly from Receptionist's 7, so JuniorReceptionist is 8, Midwife 9,
        /// and so on up to Audiologist at 29.
        /// </summary>
        JuniorReceptionist,

        Midwife,
        Psycologist,
        Dietition,
        DiabetesEducator,
        Physiotherapist,
        Podiatrist,
        SocialWorker,
        SpeechPathologist,
        OccupationalTherapist,
        Dentist,
        MedicalStudent,
        AboriginalHealthWorker,
        ExercisePhyiologist,
        Radiographer,
        Chiropractor,
        Osteopath,
        MassageTherapist,
        Orthoptist,
        DentalProsthetist,
        NursePractitioner,
        Audiologist,
    } 
}
