using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DrataRa.Helpers.Resources;

namespace DrataRa.Enums
{
    public static class EnumExtension
    {
        //Order
        public static SyviVia.Enums.SettingKey GetOrderSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            return parameterTableEnum.GetSettingKey()[0];
        }

        //Selected
        public static SyviVia.Enums.SettingKey GetSelectedSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            return parameterTableEnum.GetSettingKey()[1];
        }

        //Emphasis LLN
        public static SyviVia.Enums.SettingKey GetViewLlnSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            CheckParameterTableEnumType(parameterTableEnum, ParameterTableEnum.Table1, ParameterTableEnum.Table2, ParameterTableEnum.Table3);
            return parameterTableEnum.GetSettingKey()[2];
        }

        //Emphasis Z-score
        public static SyviVia.Enums.SettingKey GetViewZScoreSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            CheckParameterTableEnumType(parameterTableEnum, ParameterTableEnum.Table1, ParameterTableEnum.Table2, ParameterTableEnum.Table3);
            return parameterTableEnum.GetSettingKey()[3];
        }


        private static SyviVia.Enums.SettingKey[] GetSettingKey(this ParameterTableEnum parameterTableEnum)
        {
            switch (parameterTableEnum)
            {
                case ParameterTableEnum.Table1:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.ListOrderTableFunctional,
                        SyviVia.Enums.SettingKey.ListSelectionTableFunctional,
                        SyviVia.Enums.SettingKey.ViewLlnTable1,
                        SyviVia.Enums.SettingKey.ViewZScoreTable1
                    };
                case ParameterTableEnum.Table2:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.ListOrderTableBeforeAfter,
                        SyviVia.Enums.SettingKey.ListSelectionTableBeforeAfter,
                        SyviVia.Enums.SettingKey.ViewLlnTable2,
                        SyviVia.Enums.SettingKey.ViewZScoreTable2
                    };
                case ParameterTableEnum.Table3:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.ListOrderTableUlnGraph,
                        SyviVia.Enums.SettingKey.ListSelectionTableUlnGraph,
                        SyviVia.Enums.SettingKey.ViewLlnTable3,
                        SyviVia.Enums.SettingKey.ViewZScoreTable3
                    };
                case ParameterTableEnum.AmsAdolescents:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintFvc,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintFvc,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintFvc
                    };
                case ParameterTableEnum.SpirometrySummary:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterSpirometrySummary,
                        SyviVia.Enums.SettingKey.SelectedParameterSpirometrySummary,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoSpirometrySummary
                    };
                case ParameterTableEnum.CustomPrintFvc:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintFvc,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintFvc,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintFvc
                    };
                case ParameterTableEnum.CustomPrintSvc:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintSvc,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintSvc,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintSvc
                    };
                case ParameterTableEnum.CustomPrintMvv:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintMvv,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintMvv,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintMvv
                    };
                case ParameterTableEnum.PrintOverlay:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintFvc,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintFvc,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintFvc
                    };
                case ParameterTableEnum.CustomPrintFas:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintFas,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintFas,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintFas
                    };
                case ParameterTableEnum.CustomPrintFasProlonged:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintFasProlonged,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintFasProlonged,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintFasProlonged
                    };
                case ParameterTableEnum.CustomPrintOxygen:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintOxygen,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintOxygen,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintOxygen
                    };
                case ParameterTableEnum.CustomPrintSleep:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintOxygen,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintOxygen,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintSleep
                    };
                case ParameterTableEnum.CustomPrintHolter:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintHolter,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintHolter,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintHolter
                    };
                case ParameterTableEnum.CustomPrintArterialBlood:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintArterialBlood,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintArterialBlood,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintArterialBlood
                    };
                case ParameterTableEnum.CustomPrintSpirometryList:
                    return new SyviVia.Enums.SettingKey[] {
                        SyviVia.Enums.SettingKey.SelectedOrderParameterCustomPrintSpirometryList,
                        SyviVia.Enums.SettingKey.SelectedParameterCustomPrintSpirometryList,
                        SyviVia.Enums.SettingKey.ParameterLlnInfoCustomPrintSpirometryList
                    };
                default:
                    return new SyviVia.Enums.SettingKey[] { };
            }
        }

        private static void CheckParameterTableEnumType(ParameterTableEnum parameterTableEnum, params ParameterTableEnum[] allowedTableEnums)
        {
            if (!allowedTableEnums.Contains(parameterTableEnum))
            {
                throw new Exception("Wrong!");
            }
        }

        public static BradeRio.PrintType? GetPrintType(this ParameterTableEnum parameterTableEnum)
        {
            switch (parameterTableEnum)
            {
                case ParameterTableEnum.CustomPrintFvc:
                    return BradeRio.PrintType.Fvc;
                case ParameterTableEnum.CustomPrintSvc:
                    return BradeRio.PrintType.Svc;
                case ParameterTableEnum.CustomPrintMvv:
                    return BradeRio.PrintType.Mvv;
                case ParameterTableEnum.CustomPrintFas:
                    return BradeRio.PrintType.Fas;
                case ParameterTableEnum.CustomPrintFasProlonged:
                    return BradeRio.PrintType.FasProlonged;
                case ParameterTableEnum.CustomPrintOxygen:
                    return BradeRio.PrintType.Oximetry6Min;
                case ParameterTableEnum.CustomPrintArterialBlood:
                    return BradeRio.PrintType.ArterialBlood;
                case ParameterTableEnum.CustomPrintSleep:
                    return BradeRio.PrintType.Sleep;
                case ParameterTableEnum.CustomPrintHolter:
                    return BradeRio.PrintType.Holter;
                case ParameterTableEnum.PrintOverlay:
                    return BradeRio.PrintType.Overlay;
                case ParameterTableEnum.CustomPrintSpirometryList:
                    return BradeRio.PrintType.SpirometryList;
                case ParameterTableEnum.AmsAdolescents:
                    return BradeRio.PrintType.AmsAdolescents;
                case ParameterTableEnum.SpirometrySummary:
                    return BradeRio.PrintType.SpirometrySummary;
                default:
                    return null;
            }
        }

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

        private static string GetTutorString<TEnum>(TEnum tutorEnum, string startingResourceName) where TEnum : Enum
        {
            return Properties.TutorResources.ResourceManager.GetString($"{startingResourceName}{Convert.ToInt32(tutorEnum)}");
        }

    }
}
