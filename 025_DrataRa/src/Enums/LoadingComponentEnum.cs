/*
 * Identifies which part of the UI a loading state refers to.
 */
namespace DrataRa.Enums;

public enum LoadingComponentEnum
{
	General,
	Patient_List_Elements,
	Patient_Info_Panel,
	Result_List,
	Result_Filter,
	Database_Backup,
	Result_Details,
}
