/*
 * Names the eight main settings sections, from Generals to Users.
 */
namespace DrataRa.Enums;

public enum MainSettingsUserControlEnum
{
	Generals,
	Results,
	PrintOut,
	Interpretation,
	Test,
	Privacy,
	DefaultValues,
	Users,
}
