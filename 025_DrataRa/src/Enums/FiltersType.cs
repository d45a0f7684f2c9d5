/*
 * Chooses whether filtering applies to patients or to groups.
 */
namespace DrataRa.Enums;

public enum FiltersType
{
	Patient,
	Group
}
