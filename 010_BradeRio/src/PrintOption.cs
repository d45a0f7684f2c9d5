namespace BradeRio;

public enum PrintOption   {
    ShowInterpretation,
    ShowZscore,
    ShowPatientEthnicity,
    ShowTestQualityGrade,
    ShowOnlyBestCurve,
    ShowPatientDemographics,
    ShowLastCalibrationDate,
    ShowQuadrantMatrix
}
