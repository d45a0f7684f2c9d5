/*
 * Unit system choice: metric or imperial.
 */
namespace DrataRa.Enums;

public enum MeasurementUnit
{
	Metric,
	Imperial
}
