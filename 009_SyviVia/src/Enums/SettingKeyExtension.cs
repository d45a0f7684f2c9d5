/*
 * Answers questions the settings code asks about a SettingKey: whether it is global, local or
 * remote, which keys are handled together, and what text it holds before anything is saved.
 * Default values are strings: flags as "1" or "0", enum choices and parameter lists as
 * comma-separated integers built by GetString, and report option sets as positional 0/1 lists.
 * Report keys resolve their PrintType through GetPrintType, which then drives
 * GetPrintDefaultOrder, the mandatory-parameter lookup and the option flags. Every method is
 * static and the class keeps no state, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;
using BradeRio.Extension;

namespace SyviVia.Enums
{
    public static class SettingKeyExtension
    {
        /// <summary>
        /// Pure membership test against a fixed list: each listed key returns true and every key
        /// not listed returns false. It is independent of IsRemoteSetting, so
        /// App_First_Opening_Date and RemoteNetEditionSoftwareVersion are both global and remote.
        /// </summary>
        public static bool IsGlobalSettingKey(this SettingKey settingKey) 
        {
            switch(settingKey) 
            {
                case SettingKey.Last_Logged_In_User:
                case SettingKey.Print_Paper_Size:
                case SettingKey.Application_Mode:
                case SettingKey.Interoperability_Connection_Id:
                case SettingKey.Interoperability_Configuration:
                case SettingKey.Is_Password_Protected_Mode_Active:
                case SettingKey.Protected_Export_Password:
                case SettingKey.Days_Before_Persistent_Deletion:
                case SettingKey.Backup_Notice_Days_Interval:
                case SettingKey.Program_Id_For_Activation:
                case SettingKey.Program_Id_For_Password:
                case SettingKey.Activation_Code:
                case SettingKey.Is_Program_Id_Invalid:
                case SettingKey.App_First_Opening_Date:
                case SettingKey.Ask_For_WinspiroPro_Legacy_Database_Import:
                case SettingKey.Activation_Date:
                case SettingKey.WebApi_Config:
                case SettingKey.Spirometry_User_Email:
                case SettingKey.Print_Company_Logo:
                case SettingKey.Print_Company_Logo_Last_Folder_Path:
                case SettingKey.Print_Company_Logo_File_Name:
                case SettingKey.Update_Mode:
                case SettingKey.Search_for_Update_at_Startup:
                case SettingKey.Automatic_Download_Available_Updates:
                case SettingKey.Automatic_Install_Updates_after_App_Closing:
                case SettingKey.Automatic_Download_Only_Critical_Updates:
                case SettingKey.ValneviaSpiroVersionAndFeatures:
                case SettingKey.Print_Add_Metadata_To_PDF:
                case SettingKey.Wants_To_Go_From_1x_To_2x:
                case SettingKey.CLOUD_SECOND_OPINION_DOWNLOAD:
                case SettingKey.DEFAULT_PRINTOUT_HEADER_1:
                case SettingKey.DEFAULT_PRINTOUT_HEADER_2:
                case SettingKey.DEFAULT_PRINTOUT_HEADER_3:
                case SettingKey.AnalyticsGuid:
                case SettingKey.PNEUMOTEL_GUID:
                case SettingKey.ACCESS_TOKEN:
                case SettingKey.REFRESH_TOKEN:
                case SettingKey.PlatinumExpirationDate:
                case SettingKey.MyValneviaLastConnection:
                case SettingKey.Ask_For_MIRSPIRO_DELETION:
                case SettingKey.Ask_For_MIRSPIRO_1x_Database_Import:
                case SettingKey.LastAdvertisementDateStartup:
                case SettingKey.LastAdvertisementDateOnClose:
                case SettingKey.Spirometry_User_Password:
                case SettingKey.Spirometry_User_SaveCredentials:
                case SettingKey.ShowPendingErrorWindow:
                case SettingKey.Proxy_Settings:
                case SettingKey.PlatinumEditionLicenseCode:
                case SettingKey.PlatinumEditionLicenseInputAttemptsDateTime:
                case SettingKey.ValneviaSpiroFeatures:
                case SettingKey.ValneviaSpiroOfflineVersion:
                case SettingKey.RemoteNetEditionSoftwareVersion:
                case SettingKey.NetVersionAcceptingDate:
                case SettingKey.InteroperabilityRfiPatientSrvFilePath:
                case SettingKey.InteroperabilityRfiPdfResultsFilePath:
                case SettingKey.InteroperabilityRfiWspResultsFilePath:
                case SettingKey.App_Last_Opening_Date:
                case SettingKey.Specific_Provider_Set:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Defined only as the negation of IsRemoteSetting, so every key except the two remote ones
        /// counts as local, whatever IsGlobalSettingKey says about it.
        /// </summary>
        public static bool IsLocalSetting(this SettingKey settingKey) { 
            return !settingKey.IsRemoteSetting();
        }

        /// <summary>
        /// Only App_First_Opening_Date and RemoteNetEditionSoftwareVersion are remote; every other
        /// key returns false.
        /// </summary>
        public static bool IsRemoteSetting(this SettingKey settingKey) {
            if(settingKey == SettingKey.App_First_Opening_Date || settingKey == SettingKey.RemoteNetEditionSoftwareVersion)
                return true;

            return false;
        }

        /// <summary>
        /// Builds a new list on each call, so callers may change it freely. For a grouped Selected
        /// key it lists the keys of that group; for any other key it holds just that key. Each
        /// returned list contains the key passed in, so a caller looping over the result always
        /// handles at least the original key. Example: ParametersFVC_Selected yields four keys, its
        /// order, its selection and its LLN and z-score view flags.
        /// </summary>
        public static List<SettingKey> GetRelatedSettingKeys(this SettingKey settingKey)
        {
            List<SettingKey> relatedKeys = new List<SettingKey>();
            switch (settingKey)
            {
                // Parameter tables group four keys: order, selection and the two view flags.
                case SettingKey.ParametersFVC_Selected:
                    {
                        relatedKeys.Add(SettingKey.ParametersFVC_Order);
                        relatedKeys.Add(SettingKey.ParametersFVC_Selected);
                        relatedKeys.Add(SettingKey.ParametersFVC_ViewLLN);
                        relatedKeys.Add(SettingKey.ParametersFVC_ViewZScore);
                        break;
                    }
                case SettingKey.ParametersVC_Selected:
                    {
                        relatedKeys.Add(SettingKey.ParametersVC_Order);
                        relatedKeys.Add(SettingKey.ParametersVC_Selected);
                        relatedKeys.Add(SettingKey.ParametersVC_ViewLLN);
                        relatedKeys.Add(SettingKey.ParametersVC_ViewZScore);
                        break;
                    }
                // Report groups hold three keys: order, selection and the report configuration.
                // The NIOSH group's configuration key is FVC_NIOSH_OSHA_Configuration, whose name
                // drops STAGGERED.
                case SettingKey.FVC_ATS_STANDARD_Print_Selected:
                    {
                        relatedKeys.Add(SettingKey.FVC_ATS_STANDARD_Print_Order);
                        relatedKeys.Add(SettingKey.FVC_ATS_STANDARD_Print_Selected);
                        relatedKeys.Add(SettingKey.FVC_ATS_STANDARD_Configuration);
                        break;
                    }
                case SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Selected:
                    {
                        relatedKeys.Add(SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Order);
                        relatedKeys.Add(SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Selected);
                        relatedKeys.Add(SettingKey.FVC_NIOSH_OSHA_Configuration);
                        break;
                    }
                case SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Selected:
                    {
                        relatedKeys.Add(SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Order);
                        relatedKeys.Add(SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Selected);
                        relatedKeys.Add(SettingKey.FVC_WINSPIROPRO_CLASSIC_Configuration);
                        break;
                    }
                case SettingKey.OXI_GENERIC_Print_Selected:
                    {
                        relatedKeys.Add(SettingKey.OXI_GENERIC_Print_Order);
                        relatedKeys.Add(SettingKey.OXI_GENERIC_Print_Selected);
                        relatedKeys.Add(SettingKey.OXI_GENERIC_Configuration);
                        break;
                    }
                case SettingKey.OXI_SLEEP_Print_Selected:
                    {
                        relatedKeys.Add(SettingKey.OXI_SLEEP_Print_Order);
                        relatedKeys.Add(SettingKey.OXI_SLEEP_Print_Selected);
                        relatedKeys.Add(SettingKey.OXI_SLEEP_Configuration);
                        break;
                    }
                case SettingKey.FVC_CHRONOLOGY_Print_Selected:
                    {
                        relatedKeys.Add(SettingKey.FVC_CHRONOLOGY_Print_Order);
                        relatedKeys.Add(SettingKey.FVC_CHRONOLOGY_Print_Selected);
                        relatedKeys.Add(SettingKey.FVC_CHRONOLOGY_Configuration);
                        break;
                    }
                // Keys without a group stand alone, including ParametersMVV_Selected and the SA,
                // VC, MVV and Holter report Selected keys.
                default:
                    {
                        relatedKeys.Add(settingKey);
                        break;
                    }
            }
            return relatedKeys;
        }

        /// <summary>The value a setting has until the user (or the program) stores one.</summary>
        public static string GetDefaultValue(this SettingKey settingKey)
        {
            // Cases are grouped by the shape of the value: parameter lists, report option flags,
            // enum choices, plain numbers and 0/1 flags.
            switch (settingKey)
            {
                // The parameter-table order keys reuse report defaults; the FVC table takes the
                // order of the FVC_WINSPIROPRO_CLASSIC report, which covers both FVC and VC test
                // parameters.
                case SettingKey.ParametersFVC_Order:
                    return GetPrintDefaultOrder(PrintType.FVC_WINSPIROPRO_CLASSIC);
                case SettingKey.ParametersVC_Order:
                    return GetPrintDefaultOrder(PrintType.VC_STANDARD);
                case SettingKey.ParametersMVV_Order:
                    return GetPrintDefaultOrder(PrintType.MVV_STANDARD);
                // Selections are the enum values of the listed codes, comma-joined in the order
                // written; the MVV selection, for example, becomes three integers for MVV, RR and
                // TV in that order.
                case SettingKey.ParametersFVC_Selected:
                    return GetString(ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC, ParameterCode.PEF, ParameterCode.FEF2575, ParameterCode.FET);
                case SettingKey.ParametersVC_Selected:
                    return GetString(ParameterCode.VC, ParameterCode.EVC, ParameterCode.IVC, ParameterCode.IC, ParameterCode.ERV, ParameterCode.TV);
                case SettingKey.ParametersMVV_Selected:
                    return GetString(ParameterCode.MVV, ParameterCode.RR, ParameterCode.TV);

                // Every key in this group and the next two has a mapping in GetPrintType, so the
                // Value calls never meet a null.
                case SettingKey.FVC_ATS_STANDARD_Print_Order:
                case SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Order:
                case SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Order:
                case SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Order:
                case SettingKey.VC_STANDARD_Print_Order:
                case SettingKey.MVV_STANDARD_Print_Order:
                case SettingKey.FVC_CHRONOLOGY_Print_Order:
                case SettingKey.OXI_GENERIC_Print_Order:
                case SettingKey.OXI_SLEEP_Print_Order:
                case SettingKey.OXI_HOLTER_Print_Order:
                    return GetPrintDefaultOrder(settingKey.GetPrintType().Value);

                case SettingKey.FVC_ATS_STANDARD_Print_Selected:
                case SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Selected:
                case SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Selected:
                case SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Selected:
                case SettingKey.VC_STANDARD_Print_Selected:
                case SettingKey.MVV_STANDARD_Print_Selected:
                case SettingKey.FVC_CHRONOLOGY_Print_Selected:
                case SettingKey.OXI_GENERIC_Print_Selected:
                case SettingKey.OXI_SLEEP_Print_Selected:
                case SettingKey.OXI_HOLTER_Print_Selected:
                    {
                        // the parameters a report must show; an oximetry report shows all of its own
                        PrintType printType = settingKey.GetPrintType().Value;
                        // A null result switches to GetPrintDefaultOrder, which then returns the
                        // full public parameter list for that report's test type rather than a
                        // mandatory subset.
                        ParameterCode[] mandatory = printType.GetMandatoryParametersCode();
                        return mandatory != null ? GetString(mandatory) : GetPrintDefaultOrder(printType);
                    }

                // Configuration values are positional 0/1 lists, one entry per PrintOption member,
                // built from the options the report type makes available. OXI_6MWT appears only
                // here, with no order or selection key.
                case SettingKey.FVC_ATS_STANDARD_Configuration:
                case SettingKey.FVC_NIOSH_OSHA_Configuration:
                case SettingKey.FVC_WINSPIROPRO_CLASSIC_Configuration:
                case SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Configuration:
                case SettingKey.VC_STANDARD_Configuration:
                case SettingKey.MVV_STANDARD_Configuration:
                case SettingKey.FVC_CHRONOLOGY_Configuration:
                case SettingKey.OXI_GENERIC_Configuration:
                case SettingKey.OXI_SLEEP_Configuration:
                case SettingKey.OXI_6MWT_Configuration:
                case SettingKey.OXI_HOLTER_Configuration:
                    return GetPrintOptionString(settingKey);

                // Enum choices are stored as their integer value, so renumbering any of these
                // enums changes the default stored for its key.
                case SettingKey.Quality_Control_Grade_Version:
                    return GetString(QualityControlGradeVersion.ATS_2019);
                case SettingKey.AtsStandard:
                    return GetString(AtsStandard.ATS_2019);
                case SettingKey.Primary_Predicted_Provider:
                    return GetString(PredictedValuesProvider.ERS_ECCS);
                case SettingKey.Secondary_Predicted_Provider:
                    return GetString(PredictedValuesProvider.UNKNOWN);
                case SettingKey.Default_Spirometry_Print_Type:
                    return GetString(PrintType.FVC_ATS_STANDARD);
                case SettingKey.Default_Oximetry_Print_Type:
                    return GetString(PrintType.OXI_GENERIC);
                case SettingKey.Automatic_Interpretation_Version:
                    return GetString(AutomaticInterpretationVersion.ATS_ERS_2005);
                case SettingKey.Best_Selection_Criteria:
                    return GetString(BestSelectionCriteria.AcceptableFirst);
                case SettingKey.Print_Paper_Size:
                    return GetString(PaperSize.A4);
                case SettingKey.Selected_Turbine:
                    return GetString(TurbineType.Reusable);
                case SettingKey.Show_Incentive:
                    return GetString(IncentiveMode.Choose_Years);
                // Plain numbers are returned as written, with no enum conversion.
                case SettingKey.Show_Incentive_Years:
                    return "12";
                case SettingKey.Incentive_Difficulty:
                    return "100";
                case SettingKey.Application_Mode:
                    return GetString(ApplicationMode.Default);
                case SettingKey.Patient_Double_Click_Action:
                    return GetString(PatientDoubleClickAction.Open_Patient_Results);
                case SettingKey.Days_Before_Persistent_Deletion:
                    return "30";
                case SettingKey.Backup_Notice_Days_Interval:
                    return "7";
                case SettingKey.ID_InstantSurveyPostpones:
                    return "3";

                // Flags that start switched on.
                case SettingKey.Show_Trial_Acceptability:
                case SettingKey.Show_Best_Values:
                case SettingKey.Show_Maneuver_Errors:
                case SettingKey.Show_Pre_Trials:
                case SettingKey.IsUnitOfMeasureMetric:
                case SettingKey.Participate_To_Surveys:
                case SettingKey.Ask_For_WinspiroPro_Legacy_Database_Import:
                case SettingKey.Ask_For_MIRSPIRO_DELETION:
                case SettingKey.Ask_For_MIRSPIRO_1x_Database_Import:
                case SettingKey.Search_for_Update_at_Startup:
                case SettingKey.Automatic_Download_Available_Updates:
                case SettingKey.Print_Add_Metadata_To_PDF:
                case SettingKey.Print_Company_Info:
                case SettingKey.ShowPendingErrorWindow:
                case SettingKey.Vc_Table_Tab_Shown:
                case SettingKey.PrintLogoStretch:
                    return "1";

                // "0" serves both as an off flag and as a numeric zero, for keys such as
                // LastSurveyId, FeedbackNumberOfAutomaticRequests and
                // Interoperability_Connection_Id.
                case SettingKey.ParametersFVC_ViewLLN:
                case SettingKey.ParametersFVC_ViewZScore:
                case SettingKey.ParametersVC_ViewLLN:
                case SettingKey.ParametersVC_ViewZScore:
                case SettingKey.ParametersMVV_ViewLLN:
                case SettingKey.ParametersMVV_ViewZScore:
                case SettingKey.Windows_Feedback_Liked:
                case SettingKey.Windows_Feedback_Disliked:
                case SettingKey.Anonymize_PDF:
                case SettingKey.Anonymize_Database:
                case SettingKey.Anonymize_Excel:
                case SettingKey.Anonymize_Report:
                case SettingKey.HideLikeIcons:
                case SettingKey.Is_Password_Protected_Mode_Active:
                case SettingKey.Is_Program_Id_Invalid:
                case SettingKey.Interoperability_Connection_Id:
                case SettingKey.Inspiratory_Incentive:
                case SettingKey.Update_Mode:
                case SettingKey.Last_Selected_Calibration_Syringe_Volume:
                case SettingKey.ValneviaSpiroConnect_ShowLLnUlnZScore:
                case SettingKey.Use_Predicted_Area:
                case SettingKey.Automatic_Install_Updates_after_App_Closing:
                case SettingKey.Automatic_Download_Only_Critical_Updates:
                case SettingKey.ShowAllPatientsInPatientList:
                case SettingKey.Print_Allow_Dicom_Export:
                case SettingKey.Print_Allow_Interpretation_Export:
                case SettingKey.Wants_To_Go_From_1x_To_2x:
                case SettingKey.CLOUD_SECOND_OPINION_DOWNLOAD:
                case SettingKey.FeedbackNumberOfAutomaticRequests:
                case SettingKey.LastSurveyId:
                case SettingKey.ArtiQDoNotShowAgainInfo:
                case SettingKey.Spirometry_User_SaveCredentials:
                case SettingKey.ValneviaSpiroOfflineVersion:
                case SettingKey.OximetryTestUpdated:
                case SettingKey.Specific_Provider_Set:
                case SettingKey.PatientList_OrderBy:
                case SettingKey.Default_Ethnic_Group:
                case SettingKey.AutogeneratePatientCodeEnabled:
                case SettingKey.ExportPatientUponSessionCreationEnabled:
                case SettingKey.IsExternalHardware:
                case SettingKey.GetHeaderInformationFromSessionExport:
                case SettingKey.PrintSession:
                case SettingKey.RenderFVCVTCharacteristicPoints:
                case SettingKey.ShowImportedParametersInPDFReport:
                case SettingKey.TestTurbine:
                    return "0";

                default:
                    // paths, texts, dates, tokens and keys: none until stored
                    return "";
            }
        }

        /// <summary>
        /// Turns each value into its integer text via Convert.ToInt32 and joins them with commas;
        /// one element gives a single number with no comma, and no elements give the empty string.
        /// A value outside the int range makes Convert.ToInt32 throw.
        /// </summary>
        private static string GetString<T>(params T[] elements) where T : struct
        {
            List<string> parameters = (from e in elements select Convert.ToInt32(e).ToString()).ToList();

            return string.Join(',', parameters);
        }
        /// <summary>
        /// Joins the positional flags from GetPrintOptionStringEnumerable into one comma-separated
        /// string.
        /// </summary>
        private static string GetPrintOptionString(SettingKey settingKey)
        {
            return string.Join(',', GetPrintOptionStringEnumerable(settingKey));
        }
        /// <summary>
        /// Yields one "1" or "0" per PrintOption member, ordered by numeric value, so positions
        /// follow the enum: a member missing from the report's dictionary, or mapped to false,
        /// yields "0". Example: with three members where only the second is available and true, the
        /// result is "0,1,0". Adding or renumbering a PrintOption member shifts positions in every
        /// string this builds.
        /// </summary>
        private static IEnumerable<string> GetPrintOptionStringEnumerable(SettingKey settingKey)
        {
            // The key must map to a print type; every key GetDefaultValue sends here does,
            // including OXI_6MWT_Configuration.
            Dictionary<PrintOption, bool> availableOptions = settingKey.GetPrintType().Value.GetAvailableOptions();

            bool activated = false;

            foreach (var option in BradeRio.Utilities.EnumUtility<PrintOption>.GetEnumerable().OrderBy(o => (int)o))
            {
                // TryGetValue writes false when the option is absent, so an unavailable option
                // yields "0".
                availableOptions.TryGetValue(option, out activated);
                yield return activated ? "1" : "0";
                activated = false;
            }
        }

        /// <summary>
        /// Maps each report-related key (selection, order or configuration) to its report type and
        /// returns null for every other key; the callers in this class pass only mapped keys before
        /// taking Value.
        /// </summary>
        private static PrintType? GetPrintType(this SettingKey settingKey)
        {
            switch (settingKey)
            {
                case SettingKey.FVC_ATS_STANDARD_Print_Selected:
                case SettingKey.FVC_ATS_STANDARD_Print_Order:
                case SettingKey.FVC_ATS_STANDARD_Configuration:
                    return PrintType.FVC_ATS_STANDARD;
                case SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Selected:
                case SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Order:
                case SettingKey.FVC_NIOSH_OSHA_Configuration:
                    return PrintType.FVC_NIOSH_OSHA_STAGGERED;
                case SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Selected:
                case SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Order:
                case SettingKey.FVC_WINSPIROPRO_CLASSIC_Configuration:
                    return PrintType.FVC_WINSPIROPRO_CLASSIC;
                case SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Selected:
                case SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Order:
                case SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Configuration:
                    return PrintType.SA_FVC_WINSPIROPRO_CLASSIC;
                case SettingKey.VC_STANDARD_Print_Selected:
                case SettingKey.VC_STANDARD_Print_Order:
                case SettingKey.VC_STANDARD_Configuration:
                    return PrintType.VC_STANDARD;
                case SettingKey.MVV_STANDARD_Print_Selected:
                case SettingKey.MVV_STANDARD_Print_Order:
                case SettingKey.MVV_STANDARD_Configuration:
                    return PrintType.MVV_STANDARD;
                case SettingKey.FVC_CHRONOLOGY_Print_Selected:
                case SettingKey.FVC_CHRONOLOGY_Print_Order:
                case SettingKey.FVC_CHRONOLOGY_Configuration:
                    return PrintType.FVC_CRONOLOGY;
                case SettingKey.OXI_GENERIC_Print_Selected:
                case SettingKey.OXI_GENERIC_Print_Order:
                case SettingKey.OXI_GENERIC_Configuration:
                    return PrintType.OXI_GENERIC;
                case SettingKey.OXI_SLEEP_Print_Selected:
                case SettingKey.OXI_SLEEP_Print_Order:
                case SettingKey.OXI_SLEEP_Configuration:
                    return PrintType.OXI_SLEEP;
                // OXI_6MWT has only a configuration key.
                case SettingKey.OXI_6MWT_Configuration:
                    return PrintType.OXI_6MWT;
                case SettingKey.OXI_HOLTER_Configuration:
                case SettingKey.OXI_HOLTER_Print_Order:
                case SettingKey.OXI_HOLTER_Print_Selected:
                    return PrintType.OXI_HOLTER;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the default parameter order for a report as comma-separated integers: the public
        /// parameters of the report's test type, merged with its mandatory codes when it has any.
        /// </summary>
        private static String GetPrintDefaultOrder(PrintType printType)
        {
            List<ParameterCode> parametersOption;
            // FVC-family reports, including chronology and SA, list both FVC and VC test
            // parameters; VC and MVV reports list their own type; every other print type, which
            // covers the oximetry reports, lists oximetry parameters.
            switch (printType)
            {
                case PrintType.FVC_ATS_STANDARD:
                case PrintType.FVC_NIOSH_OSHA_STAGGERED:
                case PrintType.FVC_WINSPIROPRO_CLASSIC:
                case PrintType.FVC_CRONOLOGY:
                case PrintType.SA_FVC_WINSPIROPRO_CLASSIC:
                    parametersOption = (from code in ParameterUtility.GetPublicParameters() where code.GetParameterType() == ParameterType.TestFvc || code.GetParameterType() == ParameterType.TestVc select code).ToList();
                    break;
                case PrintType.VC_STANDARD:
                    parametersOption = (from code in ParameterUtility.GetPublicParameters() where  code.GetParameterType() == ParameterType.TestVc select code).ToList();
                    break;
                case PrintType.MVV_STANDARD:
                    parametersOption = (from code in ParameterUtility.GetPublicParameters() where code.GetParameterType() == ParameterType.TestMvv select code).ToList();
                    break;
                default:
                    parametersOption = (from code in ParameterUtility.GetPublicParameters() where   code.GetParameterType() == ParameterType.TestOxi select code).ToList();
                    break;
            }

            // The null-conditional call leaves parameters null when the report has no mandatory
            // codes.
            List<int>? parameters = printType.GetMandatoryParametersCode()?.Cast<int>().ToList();
            var parametersOptionInt = parametersOption.ConvertAll(pc => (int)pc);
            // The merge starts from the mandatory codes and passes each option code to
            // AddOrReplace with a match on equal value.
            if (parameters != null)
                parametersOptionInt.ForEach(ap =>
                {
                    parameters.AddOrReplace(p => p == ap, ap);
                });
            else
                parameters = parametersOptionInt;

            // If the report has no mandatory codes and no public parameters of its test type, the
            // join gives the empty string.
            return String.Join(',', parameters);
        }
    }
}
