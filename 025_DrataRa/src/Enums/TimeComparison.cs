/*
 * Result of comparing two times: after, same or before.
 */
namespace DrataRa.Enums;

public enum TimeComparison
{
	After,
	Same,
	Before
}
