namespace BradeRio;

// Must mirror Valnevia.Spirometry.WorklistOrigin
    public enum WorklistOrigin
    {
        CREATED_BY_USER,

        IMPORTED_FROM_EMR
    }
