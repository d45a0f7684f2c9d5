/*
 * Kind of change being made: creating, editing or deleting an item.
 */
namespace DrataRa.Enums;

public enum EditType
{
	New,
	Edit,
	Delete
}
