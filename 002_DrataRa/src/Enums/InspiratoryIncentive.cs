/*
 * Inspiratory incentive kinds; the single member is 1, so 0 has no name.
 */
namespace DrataRa.Enums
{
	internal enum InspiratoryIncentive
	{
		Pacman = 1
	}
}
