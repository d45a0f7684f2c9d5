/*
 * Keeps the application's UI language and measurement units in one place. CurrentChosenLanguage
 * resolves the language once and caches it in a static field until the setter replaces it. The
 * order is: the global ApplicationLanguage setting from the local database; otherwise French in a
 * listed francophone region; otherwise the OS UI culture if supported; otherwise en-US.
 * ChangeUICulture applies a culture to the current and default thread cultures and to
 * ConfigResources, replacing unsupported names with en-US. The unit helpers read the per-user
 * metric setting on every access, so height and weight labels follow changes at once.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Enums;
using SeltaVel;
using ValneviaUtilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services.DbAppContextFactory.Interface;

namespace DrataRa.Helpers
{
    public static class CultureConfiguration
    {
        /// <summary>
        /// Each supported culture is created once here; the same instances fill SupportedLanguages
        /// and serve as the fallback choices below.
        /// </summary>
        private static readonly ValneviaCultureInfo Italian = new("it-IT", true);
        private static readonly ValneviaCultureInfo EnglishUS = new("en-US", true);
        private static readonly ValneviaCultureInfo EnglishGB = new("en-GB", true);
        private static readonly ValneviaCultureInfo French = new("fr-FR", true);
        private static readonly ValneviaCultureInfo FrenchBE = new("fr-BE", true);
        private static readonly ValneviaCultureInfo German = new("de-DE", true);
        private static readonly ValneviaCultureInfo Spanish = new("es-ES", true);
        private static readonly ValneviaCultureInfo Japanese = new("ja-JP", true);
        private static readonly ValneviaCultureInfo Dutch = new("nl-NL", true);
        private static readonly ValneviaCultureInfo Polish = new("pl-PL", true);
        private static readonly ValneviaCultureInfo Portuguese = new("pt-PT", true);
        private static readonly ValneviaCultureInfo PortugueseBrazil = new("pt-BR", true);
        private static readonly ValneviaCultureInfo Turkish = new("tr-TR", true);
        private static readonly ValneviaCultureInfo Russian = new("ru-RU", true);
        private static readonly ValneviaCultureInfo Swedish = new("sv-SE", true);
        private static readonly ValneviaCultureInfo Czech = new("cs-CZ", true);
        private static readonly ValneviaCultureInfo Hungarian = new("hu-HU", true);
        private static readonly ValneviaCultureInfo Latvian = new("lv-LV", true);
        private static readonly ValneviaCultureInfo Romanian = new("ro-RO", true);
        private static readonly ValneviaCultureInfo ChineseCN = new("zh-CN", true);
        private static readonly ValneviaCultureInfo ChineseTW = new("zh-TW", true);
        private static readonly ValneviaCultureInfo Georgian = new("ka-GE", true);
        private static readonly ValneviaCultureInfo Ukrainian = new("uk-UA", true);
        private static readonly ValneviaCultureInfo Finnish = new("fi-FI", true);
        
        /// <summary>
        /// Null until the first get or a set; once filled, later reads return this cached value
        /// without querying the database.
        /// </summary>
        private static ValneviaCultureInfo _currentChosenLanguage;
        /// <summary>
        /// Languages are matched against this list by exact Name, so a name such as "en-AU" or
        /// "fr-CA" is not found and falls back.
        /// </summary>
        public static List<ValneviaCultureInfo> SupportedLanguages { get; } = new()
        {
            ChineseCN,
            ChineseTW,
            Czech,
            Dutch,
            EnglishGB,
            EnglishUS,
            French,
            FrenchBE,
            Georgian,
            German,
            Hungarian,
            Italian,
            Japanese,
            Latvian,
            Polish,
            Portuguese,
            PortugueseBrazil,
            Romanian,
            Russian,
            Spanish,
            Swedish,
            Turkish,
            Ukrainian,
            Finnish
        };

        public static ValneviaCultureInfo CurrentChosenLanguage
        {
            get
            {
                // Only the first read, or a read after the value was set to null, opens a database
                // context.
                if (_currentChosenLanguage is null)
                {
                    ValneviaLogger.WriteDebugLog("Getting language from settings choice");
                    //PLEASE NOTE: this method does NOT use DrataRaDependencyInjector.CreateDbContext() because it is used in App’s constructor before the main screen is opened
                    using (var context = DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetLocalDbContext())
                    {
                        //PLEASE ALSO NOTE: GlobalSettings are used because it is without userId
                        string? settingLanguage = context.GlobalSettings.AsNoTracking().FirstOrDefault(s => s.SettingKey == SettingKey.ApplicationLanguage)?.Value;
                        if (settingLanguage is not null)
                        {
                            ValneviaLogger.WriteDebugLog($"{UserHelper.SelectedUserID} - Language: {settingLanguage}");
                            // SingleOrDefault gives null for a stored name not in the list, so an
                            // unrecognized value falls through to the system-culture path below.
                            _currentChosenLanguage = SupportedLanguages.SingleOrDefault(sl => sl.Name == settingLanguage);
                        }
                        if (_currentChosenLanguage is null)
                        {
                            //No language is set in settings. Determine the language based on the system culture
                            CultureInfo systemCultureInfo = CultureInfo.CurrentUICulture;
                            // Computed before the region check but used only outside francophone
                            // regions; a francophone region wins even over a supported system
                            // language such as de-DE.
                            ValneviaCultureInfo systemLanguage = SupportedLanguages.SingleOrDefault(sl => sl.Name == systemCultureInfo.Name);
                            if (IsInFrancophoneCountry())
                            {
                                _currentChosenLanguage = French;
                            }
                            else if (systemLanguage is not null)
                            {
                                _currentChosenLanguage = systemLanguage;
                            }
                            else
                            {
                                //We don't have the display language set as the system culture- defaulting to English
                                _currentChosenLanguage = EnglishUS;
                            }
                        }
                        ValneviaLogger.WriteDebugLog("Language GET: " + (_currentChosenLanguage is null ? "NULL!" : _currentChosenLanguage.DisplayName));
                    }
                }
                return _currentChosenLanguage;
            }
            set
            {
                // Setting null makes the next get resolve the language again from settings and the
                // system culture.
                _currentChosenLanguage = value;
                ValneviaLogger.WriteDebugLog("Language SET: " + (_currentChosenLanguage is null ? "NULL!" : _currentChosenLanguage.DisplayName));
            }
        }

        public static void ChangeUICulture(CultureInfo cultureInfo)
        {
            //Culture change is just allowed to language in the list
            if (!SupportedLanguages.Any(sl => sl.Name == cultureInfo.Name))
            {
                // For example, "en-AU" is replaced by en-US rather than applied.
                cultureInfo = EnglishUS;
            }
            
            // Sets the UI culture of the calling thread and the defaults for threads without their
            // own; DefaultThreadCurrentCulture, which governs formatting, is also set to this
            // culture, while the calling thread's CurrentCulture is left unchanged.
            CultureInfo.CurrentUICulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
            CultureInfo.DefaultThreadCurrentCulture = cultureInfo;

            // ConfigResources lookups, including the unit labels below, then resolve in this
            // culture.
            ConfigResources.Culture = cultureInfo;
        }

        public static XmlLanguage GetXmlLanguageFromCurrentLanguage()
        {
            try
            {
                // The first read of CurrentChosenLanguage can query the database; any exception
                // from it or from GetLanguage returns en-US instead.
                return XmlLanguage.GetLanguage(CurrentChosenLanguage.Name);
            }
            catch
            {
                return XmlLanguage.GetLanguage(EnglishUS.Name);
            }
        }

        public static bool IsInFrancophoneCountry()
        {
            // Compares the three-letter ISO region code, for example "FRA", against the configured
            // list; RegionInfo.CurrentRegion follows the user's regional settings, not the UI
            // language.
            string ISORegion = RegionInfo.CurrentRegion.ThreeLetterISORegionName;
            return GlobalVariables.MiscellaneousVariables.CountryForFranceImportMarketing.Any(i => i == ISORegion);
        }

        public static bool IsInFrance()
        {
            // Exact, case-sensitive match on the three-letter region code.
            return RegionInfo.CurrentRegion.ThreeLetterISORegionName.Equals("FRA");
        }

        public static bool IsJapanese()
        {
            return CurrentChosenLanguage.Name.Equals("ja-JP", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Read from the user setting on every access with a default of false, so when no setting
        /// is stored the units are imperial.
        /// </summary>
        public static bool IsMetric => UserService.Instance.GetBooleanSetting(SettingKey.IsUnitOfMeasureMetric, false);

        public static bool IsImperial => !IsMetric;

        public static string HeightMeasuringUnit
        {
            get
            {
                if (IsImperial)
                {
                    return ConfigResources.FeetInches;
                }
                else
                {
                    return ConfigResources.Centimeter;
                }
            }
        }
        
        public static string WeightMeasuringUnit
        {
            get
            {
                if (IsImperial)
                {
                    return ConfigResources.Pounds;
                }
                else
                {
                    return ConfigResources.Kilogram;
                }
            }
        }
    }
}
