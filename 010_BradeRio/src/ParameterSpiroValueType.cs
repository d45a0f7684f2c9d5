/*
 * Six kinds of reported value numbered 0–5. Z_SCORE is 2 here but ZscoreValue is 3 in
 * ParameterValueType.
 */
namespace BradeRio;

public enum ParameterSpiroValueType
{
    MEASURED = 0,
    PREDICTED = 1,
    Z_SCORE = 2,
    LLN = 3,
    ULN = 4,
    PERCENT_PREDICTED = 5
}
