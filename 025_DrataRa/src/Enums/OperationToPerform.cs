/*
 * Pending operation to run, or None when nothing is requested.
 */
namespace DrataRa.Enums;

public enum OperationToPerform
{
	None,
	Export_Archive,
	Download_Trials,
	Start_LegacyWSP_Database_Search
}
