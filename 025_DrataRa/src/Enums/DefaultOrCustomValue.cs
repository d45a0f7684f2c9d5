namespace DrataRa.Enums;

/// <summary>
/// Enumeration used in determining the validity status of predicted values
/// </summary>
public enum DefaultOrCustomValue
{
	/// <summary>
	/// Use the default value
	/// </summary>
	DefaultValue,

	/// <summary>
	/// Use the custom value
	/// </summary>
	CustomValue,

	/// <summary>
	/// Neither
	/// </summary>
	NotChoosed,
}
