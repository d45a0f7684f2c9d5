namespace DrataRa.Enums;

public enum ColumnType
{
	/// <summary>
	/// Predicted
	/// </summary>
	Use_Predicted,

	/// <summary>
	/// %Predicted
	/// </summary>
	Use_PercentPredicted,

	/// <summary>
	/// Lower limit of normality
	/// </summary>
	Use_LLN,

	/// <summary>
	/// Z-Score
	/// </summary>
	Use_ZScore,
}
