namespace DrataRa.Enums;

public enum ValneviaMessageBoxResult
{
	NoClick,
	LeftButtonClick,
	RightButtonClick
}
