namespace IxvaNia.V3;

/// <summary>
/// How a survey question is answered
/// </summary>
public enum SurveyType
{
    OPEN_TEXT,
    MULTIPLE_CHOICE
}
