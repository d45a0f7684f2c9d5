namespace DrataRa.Enums;

public enum MoveTo
{
	Top,
	Up,
	Down,
	Bottom
}
