namespace BradeRio;

/// <summary>
/// Used for referencing to every Provider-Standard. Must keep in sync with c++ lib hardcoded provider options
/// </summary>
public enum PredictedValuesProvider // BradeRio.dll
{
    UNKNOWN = 0,
    Knudson_Knudson = 1,
    ERS_ECCS = 2,
    CrapoBass = 3,
    ERS_ECCS_Zapletal = 4,
    Barcelona_Zapletal = 5,
    Pneumobill = 6,
    Forche2001 = 7,
    Hedenström_Solymar = 8,
    HongKongThoracicSociety = 9,
    NHANESIII = 10,
    NHANESIII_AfricanAmerican = 11,
    NHANESIII_MexicanAmerican = 12,
    NHANESIII_Others = 13,
    NHANESIII_Asian = 17,
    Pereira = 14,
    JapanRespiratotySociety = 15,
    CECA1971 = 16,
    GLI = 18,
    GLI_AfricanDescendent = 19,
    GLI_NorthEastAsia = 20,
    GLI_SouthEastAsia = 21,
    GLI_Other = 22,
    SouthKorean = 23,
    Chile_2014 = 24,
    Thailand = 25,
    Perez_Padilla = 26,
    HCHS_SOL_Hispanic = 27,
    Prata_Brasil_Negros = 28,
    Brazil_Children_White_Jones = 29,
    Brazil_Children_Black_Jones = 30,
    GLI_Race_Neutral = 31, // GLI-RaceNeutral
    // names the device parsers (SymeTro) use
    PredictedQANTMBH = 32,
    PredictedECSC2005 = 33,
    PredictedNH061 = 34,
    PredictedQuanjer1983ECCS61 = 35,
    PredictedNH062 = 36,
    PredictedESP68 = 37,
    PredictedEnglish1991 = 38,
    PredictedNH061ER4 = 39,
    PredictedOliviera2019ERS2019 = 40,
    PredictedOST2ERS2001 = 41,
    PredictedOlder22ERS2001 = 42,
    PredictedArcoER5 = 43,
    PredictedOST2ERS2001BR = 44,
    PredictedQuanjer2012ERS2019 = 45,
    // names the device layer (MidaVik) uses
    GlobalInitiative_Iberian_ERS_1993_EGea = 46,
    // names the ATS export (ZalvaZa) uses
    GSL = 60,
    Brazilian = 61,
    IndianEastern = 62,
    ArgentinianSAL = 63,
    Boren = 64,
    CSEC = 65,
    Cappa2003 = 66,
    GDLF = 67,
    SpanishHirosaki = 68,
    Morris = 69,
    Rosenthal = 70,
    NZSL = 71,
    SOMMR = 72,
    // providers the settings screen hides from its lists
    CalcInterpret = 73, Choi = 74, Chang_N2 = 75, Chang_N3 = 76, Chang_N4 = 77, Erhardt_1994 = 78, NHANES3_Teculescu_2010 = 79, GLI_Pills = 80
}
