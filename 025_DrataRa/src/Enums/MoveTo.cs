namespace DrataRa.Enums;

public enum MoveTo
{
	Top,
	Up,
	Down,
	Bottom,

	// other names of the values above
	MoveDownOne = Down,
	MoveToBottom = Bottom,
	MoveToTop = Top,
	MoveUpOne = Up
}
