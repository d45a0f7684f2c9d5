namespace DrataRa.Enums;

public enum UserQuestion
{
	Should_Delete_Trial,
	Wanna_Create_New_Session,
	Wanna_Delete_Patient,
	Wanna_Delete_Session,
	Close_Window_Request,
	Ethnic_Group_Not_Specified,
	Should_Delete_User,
	Unprotected_Backup_Warning,
	Wanna_Delete_Multiple_Patients,
	Wanna_Delete_Single_Session,
	Wanna_Delete_All_Trials_Of_This_Type,

	// further values the code names
	Q4_DELETE_LAST_TRIAL,

	// other names of the values above
	Q1_DELETE_TRIAL = Should_Delete_Trial
}
