/*
 * Where feedback is placed: none, or one of four corners.
 */
namespace DrataRa.Enums;

public enum FeedbackPosition
{
	None,
	Top_Left,
	Top_Right,
	Bottom_Left,
	Bottom_Right
}
