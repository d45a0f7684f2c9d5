/*
 * Two-value choice between the WPF and UWP application kinds.
 */
namespace DrataRa.Enums;

public enum ApplicationType
{
	WPF,
	UWP
}
