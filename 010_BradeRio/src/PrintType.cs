/*
 * Selects a print or report layout by integer code. The values 0–12 are contiguous. The codes
 * after SpiroSmall = 100 run from 101 to 120 with no gaps, and 13–99 have no member.
 * FVC_WINSPIROPRO_CLASSIC = 2 and SA_FVC_WINSPIROPRO_CLASSIC = 12 are separate codes.
 */
namespace BradeRio;


public enum PrintType
{
    FVC_ATS_STANDARD = 0,

    FVC_NIOSH_OSHA_STAGGERED = 1,

    FVC_WINSPIROPRO_CLASSIC = 2,

    FVC_BRONCHO_CHALLENGE = 3,

    VC_STANDARD = 4,

    OXI_GENERIC = 5,

    OXI_SLEEP = 6,

    OXI_6MWT = 7,
    OXI_HOLTER = 8,

    FVC_SVC_ATS_STANDARD = 9,

    MVV_STANDARD = 10,

    FVC_CRONOLOGY = 11,

    SA_FVC_WINSPIROPRO_CLASSIC = 12,

    // print types the MileLix report code names
    SpiroSmall = 100,
    ATS_2019_REPEATABILITY = 101,
    EXPORT_ONE_TAB_REPORT_A4 = 102,
    PRINT_WITHOUT_SCORE_GRID = 103,
    PDF_SIGNATURE = 104,
    SPIROMETRY = 105,
    APPEARANCE = 106,
    SELECTED_SPIROMETRY = 107,
    H_MINUTE_OXIMETRY = 108,
    H_MINUTE_OXIMETRY_VM = 109,
    LEAK_REPORT = 110,
    BODOP_REPORT = 111,
    OXIMETRY = 112,
    OXIMETRY_TREND = 113,
    ECGOxy = 114,
    ULCARDStudy = 115,
    USGAortaStudy = 116,
    AbdominalAortaStudy = 117,
    LungsReport = 118,
    RestingWASensor = 119,
    Oxy = 120

}
