namespace BradeRio;

public enum ParameterValueType
{
    MeasuredValue = 0, // Value
    PredictedValue = 1, // Predicted & %Predicted
    LlnValue = 2, // LLN
    ZscoreValue = 3 // Z-score
}
