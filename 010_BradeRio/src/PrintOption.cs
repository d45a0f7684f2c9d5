namespace BradeRio;

public enum PrintOption   {
    ShowInterpretation,
    ShowZscore,
    ShowPatientEthnicity,
    ShowTestQualityGrade,
    ShowOnlyBestCurve,
    ShowPatientDemographics,
    ShowLastCalibrationDate,
    ShowQuadrantMatrix,
    // options the MileLix report code reads
    PRINT_ONLY_ARCHIVE_CURVES,
    HEADER,
    NAME,
    MAJOR_PARAMETERS_SIMPLE,
    TREND,
    STAT_SUMMARY,
    ESTIMATED_VALUES,
    LLN_ULN,
    // shown only with a right-to-left (Japanese) culture
    RightToLeft
}
