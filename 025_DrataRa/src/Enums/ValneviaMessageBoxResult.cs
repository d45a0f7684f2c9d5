namespace DrataRa.Enums;

public enum ValneviaMessageBoxResult
{
	NoClick,
	LeftButtonClick,
	RightButtonClick,

	// other names of the values above
	LeftButton = LeftButtonClick
}
