namespace BradeRio;

// NOTE! Is is used in DB!
public enum TrialSubTypeCode
{
    DiagnosticSpirometry = 0,
    HomeCareSpirometry = 1,

    OxiMonitor = 2,
    OxiSleep = 3,
    Oxi6MWT = 4,
    OxiExercise = 5,
    OxiHolter = 6,
    OxiSpot = 7,
    // names the device parsers (SymeTro) use
    FULLTEST = 20,
    REST = 21,
    DESAT = 22,
    HYPO = 23,
    APNEA = 24
}
