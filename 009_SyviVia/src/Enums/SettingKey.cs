/*
 * Names every setting key as a fixed integer from 0 to 2416, grouped by feature in numbered blocks
 * with gaps between them. Every member has an explicit value. Moving a line therefore leaves its
 * number unchanged, but editing a number changes which integer stands for that key. Keys are
 * passed elsewhere, for example to IUserUnitOfWork.ResetToDefault, which resets one user setting
 * by its key. The values skip ranges such as 118–119 and 2302, so casting an arbitrary int can
 * give a value with no named member.
 */
namespace SyviVia.Enums
{
    /// <summary>
    /// The underlying type is the default int, which holds every value used here. A new key needs a
    /// number not already taken. C# lets two members share a value, and the two keys could then not
    /// be told apart.
    /// </summary>
    public enum SettingKey
    {
        /// <summary>
        /// The FVC parameter keys run ViewLLN, ViewZScore, Selected, Order at 0–3, and the VC keys
        /// repeat that order at 4–7. Each VC key is therefore its FVC counterpart plus 4, so
        /// ParametersFVC_Order 3 maps to ParametersVC_Order 7.
        /// </summary>
        ParametersFVC_ViewLLN = 0,
        ParametersFVC_ViewZScore = 1,
        ParametersFVC_Selected = 2,
        ParametersFVC_Order = 3,
        ParametersVC_ViewLLN = 4,
        ParametersVC_ViewZScore = 5,
        ParametersVC_Selected = 6,
        ParametersVC_Order = 7,
        Quality_Control_Grade_Version = 8,
        Primary_Predicted_Provider = 9,
        Secondary_Predicted_Provider = 10,
        /// <summary>
        /// Each printout layout has a Selected and Order pair, from ATS at 11–12 through OXI_SLEEP
        /// at 21–22. The Configuration keys at 23–28 take one value per layout in the same
        /// sequence, so the offset is not constant: ATS goes from 11 to 23, but NIOSH goes from 13
        /// to 24.
        /// </summary>
        FVC_ATS_STANDARD_Print_Selected = 11,
        FVC_ATS_STANDARD_Print_Order = 12,
        FVC_NIOSH_OSHA_STAGGERED_Print_Selected = 13,
        FVC_NIOSH_OSHA_STAGGERED_Print_Order = 14,
        FVC_WINSPIROPRO_CLASSIC_Print_Selected = 15,
        FVC_WINSPIROPRO_CLASSIC_Print_Order= 16,
        VC_STANDARD_Print_Selected = 17,
        VC_STANDARD_Print_Order = 18,
        OXI_GENERIC_Print_Selected = 19,
        OXI_GENERIC_Print_Order = 20,
        OXI_SLEEP_Print_Selected = 21,
        OXI_SLEEP_Print_Order = 22,
        FVC_ATS_STANDARD_Configuration = 23,
        FVC_NIOSH_OSHA_Configuration = 24,
        FVC_WINSPIROPRO_CLASSIC_Configuration = 25,
        VC_STANDARD_Configuration = 26,
        OXI_GENERIC_Configuration = 27,
        OXI_SLEEP_Configuration = 28,
        Default_Spirometry_Print_Type = 29,
        Default_Oximetry_Print_Type = 30,
        Show_Trial_Acceptability = 31,
        Show_Best_Values = 32,
        Export_ValneviaX_File_Path = 33,
        Import_Valnevia_ValneviaX_File_Path = 34,
        Windows_Feedback_Liked = 35,
        Windows_Feedback_Disliked = 36,
        ApplicationLanguage = 37,
        IsUnitOfMeasureMetric = 38,
        Last_Logged_In_User = 39,
        Automatic_Interpretation_Version = 40,
        Best_Selection_Criteria = 41,
        Print_Paper_Size = 42,
        Selected_Turbine = 43,
        Show_Incentive = 44,
        Incentive_Image = 45,
        Show_Incentive_Years = 46,
        Application_Mode = 47,
        Interoperability_Connection_Id = 48,
        Interoperability_Configuration = 49,
        Anonymize_PDF = 50,
        Anonymize_Database = 51,
        Anonymize_Excel = 52,
        Participate_To_Surveys = 53,
        HideLikeIcons = 54,
        Default_MedicalDoctor = 55,
        Default_Technician = 56,
        Default_Ethnic_Group = 57,
        PatientList_OrderBy = 58,
        Is_Password_Protected_Mode_Active = 59,
        Protected_Export_Password = 60,
        Days_Before_Persistent_Deletion = 61,
        Backup_Notice_Days_Interval = 62,
        Export_Sqlite_Path = 63,
        Export_Excel_Path = 64,
        Export_Csv_Path = 65,
        Backup_Last_Folder_Path = 66,
        Incentive_Difficulty = 67,
        Program_Id_For_Activation = 68,
        Program_Id_For_Password = 69,
        Activation_Code = 70,
        Is_Program_Id_Invalid = 71,
        App_First_Opening_Date = 72,
        Patient_Double_Click_Action = 73,
        Show_Maneuver_Errors = 74,
        Ask_For_WinspiroPro_Legacy_Database_Import = 75,
        Vc_Table_Tab_Shown = 76,
        Activation_Date = 77,
        WebApi_Config = 78,
        Spirometry_User_Email = 79,
        Incentive_Image_Folder_Path = 80,
        Print_Company_Logo = 81,
        Print_Company_Logo_Last_Folder_Path = 82,
        Incentive_Image_File_Name = 83,
        Print_Company_Logo_File_Name = 84,
        Inspiratory_Incentive = 85,
        Update_Mode = 86,
        Firmware_Last_Folder = 87,
        Last_Selected_Calibration_Syringe_Volume = 88,
        Import_Other_Files_Path = 89,
        Export_Ats_Path = 90,
        ValneviaSpiroConnect_ShowLLnUlnZScore = 91,
        Print_Company_Info = 92,
        Show_Pre_Trials = 93,
        /// <summary>
        /// The MVV parameter keys at 94–97 run Order, Selected, ViewLLN, ViewZScore, not the FVC
        /// and VC order, so no fixed offset maps them to their FVC counterparts.
        /// </summary>
        ParametersMVV_Order = 94,
        ParametersMVV_Selected = 95,
        ParametersMVV_ViewLLN = 96,
        ParametersMVV_ViewZScore = 97,
        Anonymize_Report = 98,

        /// <summary> The method chosen by the user to calculate the predicted area. </summary>
        Use_Predicted_Area = 99,

        Search_for_Update_at_Startup = 100,
        Automatic_Download_Available_Updates = 101,
        Automatic_Install_Updates_after_App_Closing = 102,
        Automatic_Download_Only_Critical_Updates = 103,

        ShowAllPatientsInPatientList = 104,

        /// <summary>
        /// MVV_STANDARD here, FVC_CHRONOLOGY at 112–114 and the SA_ block at 170–172 each list
        /// Selected, Order, Configuration in consecutive numbers.
        /// </summary>
        MVV_STANDARD_Print_Selected = 105,
        MVV_STANDARD_Print_Order = 106,
        MVV_STANDARD_Configuration = 107,
        ValneviaSpiroVersionAndFeatures = 108,
        OXI_6MWT_Configuration = 109,
        Import_ValneviaSpiroDb_Last_Path = 110,
        Import_HL7_Last_Path = 111,
        FVC_CHRONOLOGY_Print_Selected = 112,
        FVC_CHRONOLOGY_Print_Order = 113,
        FVC_CHRONOLOGY_Configuration = 114,
        Print_Add_Metadata_To_PDF = 115,

        Print_Allow_Dicom_Export = 116,

        Wants_To_Go_From_1x_To_2x = 117,

        CLOUD_SECOND_OPINION_DOWNLOAD = 120,

        FeedbackLastRequest = 130,
        FeedbackNumberOfAutomaticRequests = 131,

        /// <summary>
        /// The three header keys are consecutive, so header n has value 131 + n; for example,
        /// DEFAULT_PRINTOUT_HEADER_3 is 131 + 3 = 134.
        /// </summary>
        DEFAULT_PRINTOUT_HEADER_1 = 132,
        DEFAULT_PRINTOUT_HEADER_2 = 133,
        DEFAULT_PRINTOUT_HEADER_3 = 134,

        // Analytics
        AnalyticsGuid = 140,
        PNEUMOTEL_GUID = 141,


        // Surveys
        LastSurveyDate = 150,
        LastSurveyId = 151,

        // Artiq01
        Artiq01Guid = 160,

        // Remote
        ACCESS_TOKEN = 161,
        REFRESH_TOKEN = 162,

        PlatinumExpirationDate = 165,
        MyValneviaLastConnection = 166,


        // Second Opinion
        SA_FVC_WINSPIROPRO_CLASSIC_Print_Selected = 170,
        SA_FVC_WINSPIROPRO_CLASSIC_Print_Order = 171,
        SA_FVC_WINSPIROPRO_CLASSIC_Configuration = 172,

        /// <summary>
        /// The OXI_HOLTER trio runs in the reverse order: Configuration 173, Print_Order 174,
        /// Print_Selected 175.
        /// </summary>
        OXI_HOLTER_Configuration = 173,
        OXI_HOLTER_Print_Order = 174,
        OXI_HOLTER_Print_Selected = 175,


        Ask_For_MIRSPIRO_DELETION = 176,
        Ask_For_MIRSPIRO_1x_Database_Import = 177,

        LastAdvertisementDateStartup = 178,
        LastAdvertisementDateOnClose = 179,

        Custom_Incentive_Background_Path = 180,

        PrintLogoStretch = 181,

        Spirometry_User_Password = 182,
        Spirometry_User_SaveCredentials = 183,

        ShowPendingErrorWindow = 190,

        AtsStandard = 200,


        //Proxy Feature
        Proxy_Settings = 498,
        /// <summary>
        /// The values from 498 to 529 are not contiguous: 502–509, 511–514, 516–519 and 521–524
        /// name no key.
        /// </summary>
        Print_Allow_Interpretation_Export = 499,
        PlatinumEditionLicenseCode = 500,
        PlatinumEditionLicenseInputAttemptsDateTime = 501,
        ValneviaSpiroFeatures = 510,
        ValneviaSpiroOfflineVersion = 515,
        RemoteNetEditionSoftwareVersion = 520,
        NetPcUsedList = 525,
        NetVersionAcceptingDate = 526,

        // INTEROPERABILITY
        InteroperabilityRfiPatientSrvFilePath = 527,
        InteroperabilityRfiPdfResultsFilePath = 528,
        InteroperabilityRfiWspResultsFilePath = 529,


        App_Last_Opening_Date = 1000,

        ArtiQDoNotShowAgainInfo = 1010,


        OximetryTestUpdated = 2000,
        Specific_Provider_Set = 2001,

        // DrataRa services: interoperability, export and report switches
        ArtiQLanguage = 2100,
        AutogeneratePatientCodeEnabled = 2101,
        ExportPatientUponSessionCreationEnabled = 2102,
        IsExternalHardware = 2103,
        GetHeaderInformationFromSessionExport = 2104,
        PrintSession = 2105,
        RenderFVCVTCharacteristicPoints = 2106,
        ShowImportedParametersInPDFReport = 2107,

        // DrataRa view models: the test settings' turbine choice (stored negated: true = disposable)
        TestTurbine = 2200,

        // DrataRa: web API keys, instant surveys and error reports
        ID_3xKey = 2300,
        ID_InstantSurveyPostpones = 2301,
        /// <summary>
        /// 2302 is skipped, so SPECIALIZED_SERVICE_NAME is not ID_InstantSurveyPostpones plus one.
        /// </summary>
        SPECIALIZED_SERVICE_NAME = 2303,

        // DrataRa: settings of the MyValnevia account, reset to their defaults at its logout
        FullOutputUnit = 2400,
        VolumeUnit = 2401,
        GraphDataUnit = 2402,
        FullOutputChartXAxisKnob = 2403,
        FullOutputChartYAxisKnob = 2404,
        PredictionEquationWithSafetyMargins = 2405,
        DemographicDeterminantsUnit = 2406,
        SignalQualityIsImplemented = 2407,
        PredictionEquation = 2408,
        ATPSORT = 2409,
        Customer = 2410,
        UseInternalMyValneviaAccount = 2411,
        PasswordReset = 2412,
        PasswordResetDate = 2413,
        ResetWaitDate = 2414,
        PredictionEquationSelectionPolicy = 2415,
        AtsStandardSelectionPolicy = 2416,
    }
}
