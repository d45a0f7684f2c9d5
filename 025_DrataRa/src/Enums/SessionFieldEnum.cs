/*
 * Selects which session person field applies: technician or doctor.
 */
namespace DrataRa.Enums;

public enum SessionFieldEnum
{
	Technician,
	Doctor
}
