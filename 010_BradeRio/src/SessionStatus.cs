namespace BradeRio;

// Must mirror Valnevia.Spirometry.SessionStatus
    public enum SessionStatus
    {
        DEFAULT = 0,
        RECALC_FOR_PATIENT_DATA_CHANGE // para recalcular la sesion en caso que se modifique la edad del paciente
    }
