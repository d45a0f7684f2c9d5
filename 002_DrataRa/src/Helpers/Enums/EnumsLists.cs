/*
 * Holds process-wide, lazily built lists that pair enum values with display text for the UI. Most
 * lists are built on first read through EnumHelper.GetEnumObjectList with a per-enum translation
 * function, then kept in a static field, so later reads return the same list instance. The ethnic
 * list depends on the primary predicted-values provider setting and is rebuilt when that provider
 * differs from the one EthnicEnumObject last recorded. Three views derive filtered copies from
 * that list. TrialSubType builds a fresh list with fixed labels on each read.
 */
using SyviVia.Enums;
using BradeRio;
using BradeRio.Utilities;
using System.Collections.Generic;
using System.Linq;
using DrataRa.Extensions;
using DrataRa.Services;
using SyviVia.Extensions;
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;

namespace DrataRa.Helpers.Enums
{
    public class EnumsLists
    {
        private static List<EthnicEnumObject> _ethnicCodeList;
        /// <summary>
        /// No code in this class clears these caches, so each list keeps the descriptions produced
        /// on its first read.
        /// </summary>
        private static List<EnumObject<SmokingStatus>> _smokingStatusList;
        private static List<EnumObject<GenderCode>> _genderCodeList;
        private static List<EnumObject<UserType>> _userTypeList;
        private static List<EnumObject<PredictedValuesProvider>> _predictedValuesProviderList;
        private static List<EnumObject<AutomaticInterpretationVersion>> _automaticInterpretationVersionList;
        private static List<EnumObject<PaperSize>> _paperSizeList;
        private static List<EnumObject<PatientDoubleClickAction>> _patientDoubleClickActionList;
        private static List<EnumObject<TurbineType>>? _turbineTypeList;
        private static List<EnumObject<BorgScale>> _borgScaleList;      

        public static List<EnumObject<TrialSubTypeCode>>? _trialSubType;


        public static List<EthnicEnumObject> EthnicCodeList
        {
            get
            {
                // The setting is read on every access, so a change of provider takes effect on the
                // next read.
                var provider = Services.SettingService.GetSingle<PredictedValuesProvider>(SyviVia.Enums.SettingKey.Primary_Predicted_Provider, false);

                // A null last provider compares as the enum's zero value; if the current provider
                // is also that value, only the null check on the cache forces the first build.
                if (provider != EthnicEnumObject._lastProviderUsed.GetValueOrDefault() || _ethnicCodeList is null)
                {
                    _ethnicCodeList = EthnicEnumObject.GetAll(provider).ToList();
                }

                return _ethnicCodeList;
            }
        }

        public static List<EnumObject<EthnicCode>> EthnicCodeObjectList
        {
            get
            {
                // Returns a new list on each read, but its elements are the same objects as in the
                // cached ethnic list; Cast throws InvalidCastException if an element is not an
                // EnumObject<EthnicCode>.
                return EthnicCodeList.Cast<EnumObject<EthnicCode>>().ToList();
            }
        }

        public static List<EnumObject<EthnicCode>> EthnicCodeForGliAts2021ObjectList
        {
            get
            {
                // Keeps only the five listed codes, in the cached list's order; a code the current
                // provider does not offer simply does not appear.
                return EthnicCodeList.Cast<EnumObject<EthnicCode>>()
                    .Where(i => i.EnumElement == EthnicCode.Caucasian ||
                    i.EnumElement == EthnicCode.MENAS ||
                    i.EnumElement == EthnicCode.MiddleEastern ||
                    i.EnumElement == EthnicCode.Chinese ||
                    i.EnumElement == EthnicCode.SouthEastAsian).ToList();
            }
        }

        public static List<EnumObject<EthnicCode>> EthnicCodeForGliRaceNeutralAts2021ObjectList
        {
            get
            {
                // Holds only race-neutral entries, and is empty when the current provider's list
                // has none.
                return EthnicCodeList.Cast<EnumObject<EthnicCode>>().Where(i => i.EnumElement == EthnicCode.RaceNeutral).ToList();
            }
        }

        public static List<EnumObject<SmokingStatus>> SmokingStatusList
        {
            get
            {
                // Build-once pattern: the first read stores the list and later reads return that
                // same instance, so a caller that modifies it changes what every other caller
                // sees.
                return _smokingStatusList ?? (_smokingStatusList = EnumHelper.GetEnumObjectList<SmokingStatus>(EnumTranslationExtension.ToCustomString<SmokingStatus>).ToList());
            }
        }

        public static List<EnumObject<GenderCode>> GenderCodeList
        {
            get
            {
                return _genderCodeList ?? (_genderCodeList = EnumHelper.GetEnumObjectList<GenderCode>(EnumTranslationExtension.ToCustomString<GenderCode>).ToList());
            }
        }

        public static List<EnumObject<UserType>> UserTypeList
        {
            get
            {
                // UserType text comes from UserTypeExtensions rather than the generic translation
                // extension used by the neighbouring lists.
                return _userTypeList ?? (_userTypeList = EnumHelper.GetEnumObjectList<UserType>(UserTypeExtensions.ToCustomString).ToList());
            }
        }
        
        public static List<EnumObject<PredictedValuesProvider>> PredictedValuesProviderList
        {
            get
            {
                return _predictedValuesProviderList ?? (_predictedValuesProviderList = EnumHelper.GetEnumObjectList<PredictedValuesProvider>(EnumTranslationExtension.ToCustomString<PredictedValuesProvider>).ToList());
            }
        }

        public static List<EnumObject<AutomaticInterpretationVersion>> AutomaticInterpretationVersionList
        {
            get
            {
                return _automaticInterpretationVersionList ?? (_automaticInterpretationVersionList = EnumHelper.GetEnumObjectList<AutomaticInterpretationVersion>(EnumTranslationExtension.ToCustomString<AutomaticInterpretationVersion>).ToList());
            }
        }

        public static List<EnumObject<PaperSize>> PaperSizeList
        {
            get
            {
                // Same build-once caching written with a local: once the field is set, it keeps
                // the first list.
                List<EnumObject<PaperSize>> result = _paperSizeList ?? EnumHelper.GetEnumObjectList<PaperSize>(PaperSizeExtension.ToCustomString).ToList();
                _paperSizeList = result;
                return result;
            }
        }

        public static List<EnumObject<PatientDoubleClickAction>> PatientDoubleClickActionList
        {
            get
            {
                // Display text for these actions comes from DefaultActionExtension.GetTranslation.
                List<EnumObject<PatientDoubleClickAction>> result = _patientDoubleClickActionList ?? EnumHelper.GetEnumObjectList<PatientDoubleClickAction>(DefaultActionExtension.GetTranslation).ToList();
                _patientDoubleClickActionList = result;
                return result;
            }
        }


        public static List<EnumObject<TurbineType>> TurbineTypeList
        {
            get
            {
                List<EnumObject<TurbineType>> result = _turbineTypeList ?? EnumHelper.GetEnumObjectList<TurbineType>(EnumTranslationExtension.ToCustomString<TurbineType>).ToList();
                _turbineTypeList = result;
                return result;
            }

        }


        public static List<EnumObject<BorgScale>> BorgScaleList
        {
            get
            {
                List<EnumObject<BorgScale>> result = _borgScaleList ?? EnumHelper.GetEnumObjectList<BorgScale>(EnumTranslationExtension.ToCustomString<BorgScale>).ToList();
                _borgScaleList = result;
                return result;
            }

        }

        public static List<EnumObject<TrialSubTypeCode>> TrialSubType
        {
            get
            {

                // Not cached: each read returns new objects, so two reads never give
                // reference-equal items, and the labels are fixed uppercase text rather than
                // translated.
                return new List<EnumObject<TrialSubTypeCode>>()
                {
                    new EnumObject<TrialSubTypeCode>(TrialSubTypeCode.OxiMonitor){ LocalizedDescription = "MONITOR"},
                    new EnumObject<TrialSubTypeCode>(TrialSubTypeCode.Oxi6MWT){ LocalizedDescription =  "6MWT"},
                    new EnumObject<TrialSubTypeCode>(TrialSubTypeCode.OxiSleep){ LocalizedDescription = "SLEEP"},
                    new EnumObject<TrialSubTypeCode>(TrialSubTypeCode.OxiHolter){LocalizedDescription = "HOLTER"}

                };
            }

        }
    }

}
