/*
 * Two-value direction, up or down, for arrow-related choices.
 */
namespace DrataRa.Enums;

public enum ArrowDirection
{
	Up,
	Down
}
