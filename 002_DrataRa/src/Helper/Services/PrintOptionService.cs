/*
 * Holds the on/off print options for one print type. The constructor loads a saved bool array from
 * user settings and the type's default options, and the dictionary property merges them lazily on
 * first access. Saved values are matched to options by position among the available options in
 * enum order, and the array is used only when its length equals the number of defaults; otherwise
 * the defaults apply. SavePrintSettingsIntoDb writes the dictionary back as a bool array, and
 * GetPrintConfiguration bundles the options with printout settings read from SettingService.
 */
using SyviVia.Enums;
using BradeRio;
using BradeRio.Utilities;
using MileLix;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Services;
using DrataRa.Services.Customization;

namespace DrataRa.Helper.Services
{
    internal class PrintOptionService
    {
        #region Fields

        /// <summary>
        /// Stays null until PrintOptionDictionary is first read, unless the setter assigns a
        /// dictionary first.
        /// </summary>
        private Dictionary<PrintOption, bool>? _printOptionDictionary = null;

        #endregion

        #region Constructor

        /// <summary>
        /// The nullable Value throws InvalidOperationException when the print type has no parameter
        /// table mapping.
        /// </summary>
        internal PrintOptionService(PrintType printType)
            : this(printType.GetParameterTableEnum()!.Value)
        {
        }

        internal PrintOptionService(ParameterTableEnum tableEnum)
        {
            // Also throws if the table enum maps to no print type. Settings and defaults are read
            // once here, so later changes to the stored settings are not seen by this instance.
            PrintType = tableEnum.GetPrintType()!.Value;
            Settings = UserService.Instance.GetMultiBooleanSetting(tableEnum.GetConfigurationSettingKey(), false).ToArray();
            DefaultValuesDictionary = PrintTypeExtensions.GetAvailableOptions(PrintType);
        }

        #endregion

        #region Properties

        internal Dictionary<PrintOption, bool> PrintOptionDictionary
        {
            // Built on the first get and then cached for the life of the instance.
            get => _printOptionDictionary ?? (_printOptionDictionary = GetPrintOptionDictionary());
            set => _printOptionDictionary = value;
        }

        internal Dictionary<PrintOption, bool> DefaultValuesDictionary { get; }

        internal PrintType PrintType { get; }

        /// <summary>
        /// Option setting for print type
        /// </summary>
        private bool[] Settings { get; }

        #endregion

        #region Methods

        private Dictionary<PrintOption, bool> GetPrintOptionDictionary()
        {
            var dictionary = new Dictionary<PrintOption, bool>();
            int missingOptions = 0;
            // Sorted by numeric value so that the positional index used below lines up with the
            // saved array.
            foreach (var printOption in EnumUtility<PrintOption>.GetEnumerable().OrderBy((po) => (int)po))
            {
                if (DefaultValuesDictionary.ContainsKey(printOption))
                {
                    // Index arithmetic assumes enum values 0, 1, 2 and so on. For example, with
                    // defaults for 0, 1 and 3 and a three-entry array, option 2 bumps
                    // missingOptions to 1 and option 3 reads Settings[2]. A length mismatch falls
                    // back entirely to defaults.
                    bool result = Settings.Length == DefaultValuesDictionary.Count ? Settings[(int)printOption - missingOptions] : DefaultValuesDictionary[printOption];
                    dictionary.Add(printOption, result);
                }
                else
                {
                    missingOptions++;
                }
            }
            return dictionary;
        }


        /// <summary>
        /// Builds a new configuration on each call, rereading every printout setting at that
        /// moment.
        /// </summary>
        internal PrintConfiguration GetPrintConfiguration() => new PrintConfiguration()
        {
            PrintType = PrintType,
            PrintOptionDictionary = PrintOptionDictionary,
            SoftwareVersion = VersionUtility.ProductVersionNumber(false),
            SoftwareName = "VALNEVIA Spiro",
            LogoStretch = SettingService.GetBoolean(SettingKey.PrintLogoStretch, false),
            ShowPredictedArea = SettingService.GetBoolean(SettingKey.Use_Predicted_Area, false),
            PaperSize = SettingService.GetSingle<PaperSize>(SettingKey.Print_Paper_Size, false),
            HeaderText1 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_1, false),
            HeaderText2 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_2, false),
            HeaderText3 = SettingService.GetString(SettingKey.DEFAULT_PRINTOUT_HEADER_3, false),
            IsUnitOfMeasureMetric = SettingService.GetBoolean(SettingKey.IsUnitOfMeasureMetric, false),
            AddDefaultMetadata = SettingService.GetBoolean(SettingKey.Print_Add_Metadata_To_PDF, false),
            ShowOnlyCalculatedParameters = CustomizationService.Instance.MustBeHidden(CustomizationItem.ResultsFvcOnlyCalculated),
        };

        internal bool? GetOption(PrintOption printOption, bool forceDefault = false)
        {
            if (forceDefault)
            {
                // Reads the type's default, ignoring saved or edited values. Both paths return
                // null for an option this print type does not offer.
                return GetOption(DefaultValuesDictionary, printOption);
            }
            return GetOption(PrintOptionDictionary, printOption);
        }

        internal void SavePrintSettingsIntoDb()
        {
            List<bool> printSettings = new List<bool>();
            // Collects only the options the dictionary holds, in the order GetEnumerable yields
            // them; the positional read in GetPrintOptionDictionary depends on that order
            // matching.
            foreach (var printOption in EnumUtility<PrintOption>.GetEnumerable())
            {
                if (PrintOptionDictionary.ContainsKey(printOption))
                {
                    printSettings.Add(PrintOptionDictionary[printOption]);
                }
            }
            // update service
            SettingService.UpdateSetting<bool>(PrintType.GetParameterTableEnum()!.Value.GetConfigurationSettingKey(), true, printSettings.ToArray());
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns null rather than throwing when the option is not in the dictionary.
        /// </summary>
        private bool? GetOption(Dictionary<PrintOption, bool> dictionary, PrintOption printOption)
        {
            if (dictionary.ContainsKey(printOption))
            {
                return dictionary[printOption];
            }
            return null;
        }
        #endregion

    }
}
