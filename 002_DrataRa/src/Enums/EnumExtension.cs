/*
 * Maps ParameterTableEnum values to setting keys, print types and print configuration keys. It
 * also maps FVC maneuver errors and physiopathological conditions to strings in the tutor
 * resources. The public key getters all index into one private array built by GetSettingKey: slot
 * 0 is the order key and slot 1 the selected key. Slots 2 and 3, the LLN and Z-score view keys,
 * exist only for Table1 to Table3. GetPrintType and GetParameterTableEnum translate between the
 * two enums, the reverse direction by scanning every ParameterTableEnum value. The tutor getters
 * differ only in the resource name prefix they pass to GetTutorString.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Enums
{
    public static class EnumExtension
    {
        //Order
        public static SyviVia.Enums.SettingKey GetOrderSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            // Slot 0 exists for every value GetSettingKey lists; a value that falls to its default
            // case yields an empty array, so this indexing throws IndexOutOfRangeException.
            return parameterTableEnum.GetSettingKey()[0];
        }

        //Selected
        public static SyviVia.Enums.SettingKey GetSelectedSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            // Slot 1 has the same coverage as slot 0; for example PRINT_OXI_6MWT returns
            // OXI_GENERIC_Print_Selected because it shares the generic oximetry keys.
            return parameterTableEnum.GetSettingKey()[1];
        }

        //Emphasis LLN
        public static SyviVia.Enums.SettingKey GetViewLlnSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            // Only the three parameter tables have four slots, so the check rejects every print
            // value with a plain Exception before index 2 could go out of range on a two-element
            // array.
            CheckParameterTableEnumType(parameterTableEnum, ParameterTableEnum.Table1, ParameterTableEnum.Table2, ParameterTableEnum.Table3);
            return parameterTableEnum.GetSettingKey()[2];
        }

        //Emphasis Z-score
        public static SyviVia.Enums.SettingKey GetViewZScoreSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            // Same guard as the LLN getter; slot 3 holds the Z-score view key, so Table2 gives
            // ParametersVC_ViewZScore.
            CheckParameterTableEnumType(parameterTableEnum, ParameterTableEnum.Table1, ParameterTableEnum.Table2, ParameterTableEnum.Table3);
            return parameterTableEnum.GetSettingKey()[3];
        }


        //Print options (PrintOptionService)
        public static SyviVia.Enums.SettingKey GetConfigurationSettingKey(this ParameterTableEnum parameterTableEnum) => parameterTableEnum switch
        {
            // FVC + SVC and the bronchial challenge print their FVC part in the ATS standard layout and keep its settings
            ParameterTableEnum.PRINT_FVC_ATS_STANDARD or ParameterTableEnum.PRINT_FVC_SVC_ATS_STANDARD or ParameterTableEnum.PRINT_FVC_BRONCHO_CHALLENGE => SyviVia.Enums.SettingKey.FVC_ATS_STANDARD_Configuration,
            ParameterTableEnum.PRINT_FVC_NIOSH_OSHA_STAGGERED => SyviVia.Enums.SettingKey.FVC_NIOSH_OSHA_Configuration,
            ParameterTableEnum.PRINT_FVC_WINSPIROPRO_CLASSIC => SyviVia.Enums.SettingKey.FVC_WINSPIROPRO_CLASSIC_Configuration,
            ParameterTableEnum.PRINT_VC_STANDARD => SyviVia.Enums.SettingKey.VC_STANDARD_Configuration,
            ParameterTableEnum.PRINT_OXI_GENERIC => SyviVia.Enums.SettingKey.OXI_GENERIC_Configuration,
            ParameterTableEnum.PRINT_OXI_SLEEP => SyviVia.Enums.SettingKey.OXI_SLEEP_Configuration,
            ParameterTableEnum.PRINT_OXI_6MWT => SyviVia.Enums.SettingKey.OXI_6MWT_Configuration,
            ParameterTableEnum.PRINT_OXI_HOLTER => SyviVia.Enums.SettingKey.OXI_HOLTER_Configuration,
            ParameterTableEnum.PRINT_MVV_STANDARD => SyviVia.Enums.SettingKey.MVV_STANDARD_Configuration,
            ParameterTableEnum.PRINT_FVC_CRONOLOGY => SyviVia.Enums.SettingKey.FVC_CHRONOLOGY_Configuration,
            ParameterTableEnum.PRINT_SA_FVC_WINSPIROPRO_CLASSIC => SyviVia.Enums.SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Configuration,
            _ => throw new ArgumentOutOfRangeException(nameof(parameterTableEnum), parameterTableEnum, "No print configuration for this table")
        };

        /// <summary>
        /// Builds a new array on each call, so no caller can alter a shared table. Print values get
        /// two keys (order, selected) and the three parameter tables get four. Several print values
        /// share keys, so they read and write the same stored order and selection.
        /// </summary>
        private static SyviVia.Enums.SettingKey[] GetSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            switch (parameterTableEnum)
            {
                // The three ATS-based FVC layouts fall through to one shared pair of keys,
                // matching their shared configuration key in GetConfigurationSettingKey.
                case ParameterTableEnum.PRINT_FVC_ATS_STANDARD:
                case ParameterTableEnum.PRINT_FVC_SVC_ATS_STANDARD:
                case ParameterTableEnum.PRINT_FVC_BRONCHO_CHALLENGE:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.FVC_ATS_STANDARD_Print_Order,
                        SyviVia.Enums.SettingKey.FVC_ATS_STANDARD_Print_Selected
                    };
                case ParameterTableEnum.PRINT_FVC_NIOSH_OSHA_STAGGERED:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Order,
                        SyviVia.Enums.SettingKey.FVC_NIOSH_OSHA_STAGGERED_Print_Selected
                    };
                case ParameterTableEnum.PRINT_FVC_WINSPIROPRO_CLASSIC:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Order,
                        SyviVia.Enums.SettingKey.FVC_WINSPIROPRO_CLASSIC_Print_Selected
                    };
                case ParameterTableEnum.PRINT_VC_STANDARD:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.VC_STANDARD_Print_Order,
                        SyviVia.Enums.SettingKey.VC_STANDARD_Print_Selected
                    };
                // 6MWT shares the generic oximetry order and selection keys, although
                // GetConfigurationSettingKey gives it its own OXI_6MWT configuration key.
                case ParameterTableEnum.PRINT_OXI_GENERIC:
                case ParameterTableEnum.PRINT_OXI_6MWT:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.OXI_GENERIC_Print_Order,
                        SyviVia.Enums.SettingKey.OXI_GENERIC_Print_Selected
                    };
                case ParameterTableEnum.PRINT_OXI_SLEEP:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.OXI_SLEEP_Print_Order,
                        SyviVia.Enums.SettingKey.OXI_SLEEP_Print_Selected
                    };
                case ParameterTableEnum.PRINT_OXI_HOLTER:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.OXI_HOLTER_Print_Order,
                        SyviVia.Enums.SettingKey.OXI_HOLTER_Print_Selected
                    };
                case ParameterTableEnum.PRINT_MVV_STANDARD:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.MVV_STANDARD_Print_Order,
                        SyviVia.Enums.SettingKey.MVV_STANDARD_Print_Selected
                    };
                case ParameterTableEnum.PRINT_FVC_CRONOLOGY:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.FVC_CHRONOLOGY_Print_Order,
                        SyviVia.Enums.SettingKey.FVC_CHRONOLOGY_Print_Selected
                    };
                case ParameterTableEnum.PRINT_SA_FVC_WINSPIROPRO_CLASSIC:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Order,
                        SyviVia.Enums.SettingKey.SA_FVC_WINSPIROPRO_CLASSIC_Print_Selected
                    };
                // The position of each key matters because the getters read them by index: order
                // at 0, selected at 1, LLN at 2, Z-score at 3.
                case ParameterTableEnum.Table1:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.ParametersFVC_Order,
                        SyviVia.Enums.SettingKey.ParametersFVC_Selected,
                        SyviVia.Enums.SettingKey.ParametersFVC_ViewLLN,
                        SyviVia.Enums.SettingKey.ParametersFVC_ViewZScore
                    };
                case ParameterTableEnum.Table2:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.ParametersVC_Order,
                        SyviVia.Enums.SettingKey.ParametersVC_Selected,
                        SyviVia.Enums.SettingKey.ParametersVC_ViewLLN,
                        SyviVia.Enums.SettingKey.ParametersVC_ViewZScore
                    };
                case ParameterTableEnum.Table3:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.ParametersMVV_Order,
                        SyviVia.Enums.SettingKey.ParametersMVV_Selected,
                        SyviVia.Enums.SettingKey.ParametersMVV_ViewLLN,
                        SyviVia.Enums.SettingKey.ParametersMVV_ViewZScore
                    };
                // Any other value gets an empty array rather than an exception here; the indexing
                // getters then fail on it.
                default:
                    return new SyviVia.Enums.SettingKey[] { };
            }
        }

        /// <summary>
        /// Throws when the value is not among the allowed ones; an empty allowedTableEnums argument
        /// rejects every value.
        /// </summary>
        private static void CheckParameterTableEnumType(ParameterTableEnum parameterTableEnum, params ParameterTableEnum[] allowedTableEnums)
        {
            if (!allowedTableEnums.Contains(parameterTableEnum))
            {
                throw new Exception("Wrong!");
            }
        }

        /// <summary>
        /// Returns null for values with no print layout, such as the parameter tables; each PRINT_
        /// value maps to a distinct PrintType, which lets GetParameterTableEnum invert the mapping.
        /// </summary>
        public static BradeRio.PrintType? GetPrintType(this ParameterTableEnum parameterTableEnum)
        {
            switch (parameterTableEnum)
            {
                case ParameterTableEnum.PRINT_FVC_ATS_STANDARD:
                    return BradeRio.PrintType.FVC_ATS_STANDARD;
                case ParameterTableEnum.PRINT_FVC_BRONCHO_CHALLENGE:
                    return BradeRio.PrintType.FVC_BRONCHO_CHALLENGE;
                case ParameterTableEnum.PRINT_FVC_NIOSH_OSHA_STAGGERED:
                    return BradeRio.PrintType.FVC_NIOSH_OSHA_STAGGERED;
                case ParameterTableEnum.PRINT_FVC_WINSPIROPRO_CLASSIC:
                    return BradeRio.PrintType.FVC_WINSPIROPRO_CLASSIC;
                case ParameterTableEnum.PRINT_VC_STANDARD:
                    return BradeRio.PrintType.VC_STANDARD;
                case ParameterTableEnum.PRINT_OXI_GENERIC:
                    return BradeRio.PrintType.OXI_GENERIC;
                case ParameterTableEnum.PRINT_OXI_SLEEP:
                    return BradeRio.PrintType.OXI_SLEEP;
                case ParameterTableEnum.PRINT_OXI_6MWT:
                    return BradeRio.PrintType.OXI_6MWT;
                case ParameterTableEnum.PRINT_OXI_HOLTER:
                    return BradeRio.PrintType.OXI_HOLTER;
                case ParameterTableEnum.PRINT_FVC_SVC_ATS_STANDARD:
                    return BradeRio.PrintType.FVC_SVC_ATS_STANDARD;
                case ParameterTableEnum.PRINT_MVV_STANDARD:
                    return BradeRio.PrintType.MVV_STANDARD;
                case ParameterTableEnum.PRINT_FVC_CRONOLOGY:
                    return BradeRio.PrintType.FVC_CRONOLOGY;
                case ParameterTableEnum.PRINT_SA_FVC_WINSPIROPRO_CLASSIC:
                    return BradeRio.PrintType.SA_FVC_WINSPIROPRO_CLASSIC;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Inverts GetPrintType by a linear scan over all ParameterTableEnum values. Non-print
        /// values map to null and never equal a concrete printType, and no two print values share a
        /// PrintType, so the first match is the only one. A PrintType with no PRINT_ entry returns
        /// null.
        /// </summary>
        internal static Enums.ParameterTableEnum? GetParameterTableEnum(this BradeRio.PrintType printType)
        {
            foreach (var item in BradeRio.Utilities.EnumUtility<Enums.ParameterTableEnum>.GetEnumerable())
            {
                if (GetPrintType(item) == printType)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// The three trial getters use the same error value with different prefixes, so each
        /// FvcManeuverError member needs one resource per prefix; otherwise that getter returns
        /// null.
        /// </summary>
        public static string GetNotesOnPerformedTest(this BradeRio.FvcManeuverError error)
        {
            return GetTutorString(error, "TrialNotes_");
        }

        public static string GetOperatorAdvice(this BradeRio.FvcManeuverError error)
        {
            return GetTutorString(error, "TrialOperatorAdvice_");
        }

        public static string GetSubjectAdvice(this BradeRio.FvcManeuverError error)
        {
            return GetTutorString(error, "TrialSubjectAdvice_");
        }

        /// <summary>
        /// The session getters key on the condition's numeric value in the same way; the operator
        /// note, interpretation and each colour key are separate resources per condition.
        /// </summary>
        public static string GetOperatorNote(this BradeRio.FVCPhysiopatologicalCondition condition)
        {
            return GetTutorString(condition, "SessionOperatorNote_");
        }

        public static string GetGreenKey(this BradeRio.FVCPhysiopatologicalCondition condition)
        {
            return GetTutorString(condition, "SessionKey_Green_");
        }

        public static string GetCyanKey(this BradeRio.FVCPhysiopatologicalCondition condition)
        {
            return GetTutorString(condition, "SessionKey_Cyan_");
        }

        public static string GetBlueKey(this BradeRio.FVCPhysiopatologicalCondition condition)
        {
            return GetTutorString(condition, "SessionKey_Blue_");
        }

        public static string GetInterpretation(this BradeRio.FVCPhysiopatologicalCondition condition)
        {
            return GetTutorString(condition, "SessionInterpretation_");
        }

        /// <summary>
        /// Works for any enum. The resource name is the prefix followed by the enum's integer
        /// value, not its name, so renaming a member keeps its resources while renumbering it
        /// breaks the lookup.
        /// </summary>
        private static string GetTutorString<TEnum>(TEnum tutorEnum, string startingResourceName) where TEnum : Enum
        {
            // For example, an FvcManeuverError whose numeric value is 7 with prefix TrialNotes_
            // looks up TrialNotes_7; ResourceManager.GetString returns null when no such resource
            // exists and picks the culture from the current UI culture.
            return Properties.TutorResources.ResourceManager.GetString($"{startingResourceName}{Convert.ToInt32(tutorEnum)}");
        }

    }
}
