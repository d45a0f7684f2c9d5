/*
 * Reads settings as enums, flags, strings, integers, dates and byte arrays, and routes reads,
 * resets and updates to one of two singleton services depending on whether a key is global. Every
 * typed reader goes through GetValue, which returns the key's default when asked to, and otherwise
 * reads the stored text from a remote or local database context and falls back to the default when
 * no row exists. The static entry points check IsGlobalSettingKey and forward to
 * GlobalSettingService.Instance or UserService.Instance. Resets and updates first require a
 * selected user for non-global keys. The bulk parameter merge logs its failures and does not
 * rethrow them.
 */
using SyviVia;
using SyviVia.Enums;
using BradeRio;
using BradeRio.Utilities;
using SeltaVel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Shared;
using DrataRa.Services.DbAppContextFactory.Interface;

namespace DrataRa.Helpers.Services
{
    internal abstract class SettingService
    {
        // ReSharper disable once InconsistentNaming
        protected const string ReferenceDateFormat = "yyyy-MM-dd HH:mm:ss";

        internal abstract bool IsSettingDefaultValue(SettingKey settingKey);

        internal abstract void ResetSetting(SettingKey settingKey);

        internal abstract void ResetSettingAsync(SettingKey settingKey);

        internal abstract Task ResetSettingAsyncTask(SettingKey settingKey);

        /// <summary>
        /// The context is built by the resolved factory on each call, and the caller owns it;
        /// GetValue disposes it through a using declaration.
        /// </summary>
        protected static ValneviaDbContext GetLocalDbContext()
        {
            return DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetLocalDbContext();
        }

        /// <summary>
        /// The remote context comes straight from the injector rather than from the factory;
        /// GetValue still disposes it after a single query.
        /// </summary>
        protected static ValneviaDbContext GetRemoteDbContext()
        {
            return DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        }

        /// <summary>
        /// For a non-global key the stored text is converted with Convert.ToInt32 and mapped to T;
        /// if FromInt returns null for an undefined number, reading Value throws
        /// InvalidOperationException instead of falling back.
        /// </summary>
        internal virtual T GetSingleSetting<T>(SettingKey settingKey, bool forceGetDefault = false) where T : struct, Enum
        {
            // Global keys are handed to the static GetSingle, which forwards them to
            // GlobalSettingService.Instance.
            if (settingKey.IsGlobalSettingKey())
            {
                return GetSingle<T>(settingKey, forceGetDefault);
            }

            var value = GetValue(settingKey, forceGetDefault);
            return EnumUtility<T>.FromInt(Convert.ToInt32(value))!.Value;
        }

        /// <summary>
        /// Because this is an iterator, GetValue and its database read run only when the result is
        /// first enumerated, not when the method is called, and they run again on each new
        /// enumeration.
        /// </summary>
        internal IEnumerable<T> GetMultiSetting<T>(SettingKey settingKey, bool forceGetDefault = false) where T : struct, Enum
        {
            var value = GetValue(settingKey, forceGetDefault);

            // A null, empty or whitespace value yields an empty sequence rather than failing in
            // Split.
            if (string.IsNullOrWhiteSpace(value))
            {
                yield break;
            }

            var values = value.Split(',');

            foreach (var tmpValue in values)
            {
                // Numbers that do not map to a defined T are skipped. For example, "1,99,3" yields
                // two values if 99 is undefined. A token that is not a number makes
                // Convert.ToInt32 throw during enumeration.
                if (EnumUtility<T>.FromInt(Convert.ToInt32(tmpValue)) != null)
                {
                    yield return EnumUtility<T>.FromInt(Convert.ToInt32(tmpValue))!.Value;
                }
            }
        }

        internal bool GetBooleanSetting(SettingKey settingKey, bool forceGetDefault = false)
        {
            var value = GetValue(settingKey, forceGetDefault);
            // Only the exact text "1" counts as true, so "true", " 1" or an empty value all read
            // as false.
            return value == "1";
        }

        internal IEnumerable<bool> GetMultiBooleanSetting(SettingKey settingKey, bool forceGetDefault = false)
        {
            var values = GetValue(settingKey, forceGetDefault);

            // Each comma-separated token maps on its own: "1,0,1" yields true, false, true, and
            // any token other than "1" yields false. Like GetMultiSetting, this runs lazily on
            // enumeration.
            foreach (var tmpBoolean in values.Split(','))
            {
                yield return tmpBoolean == "1";
            }
        }

        internal string GetStringSetting(SettingKey settingKey, bool forceGetDefault = false)
        {
            return GetValue(settingKey, forceGetDefault);
        }

        internal int GetSingleIntegerSetting(SettingKey settingKey, bool forceGetDefault = false)
        {
            var value = GetValue(settingKey, forceGetDefault);
            // Convert.ToInt32 returns 0 for a null string but throws FormatException for empty or
            // non-numeric text, and OverflowException for values outside the int range.
            return Convert.ToInt32(value);
        }

        internal DateTime GetDateTimeSetting(SettingKey settingKey, bool forceGetDefault = false)
        {
            var value = GetValue(settingKey, forceGetDefault);

            // A missing value reads as the current local time, not as DateTime.MinValue.
            if (string.IsNullOrEmpty(value))
            {
                return DateTime.Now;
            }

            try
            {
                // The text must match ReferenceDateFormat exactly, which is year-month-day
                // followed by a 24-hour time with seconds, and it is parsed with the invariant
                // culture so the machine's locale does not matter.
                return DateTime.ParseExact(value, ReferenceDateFormat, CultureInfo.InvariantCulture);
            }
            catch (ArgumentNullException e)
            {
                // Argument errors are logged without rethrowing, and the read then falls back to
                // the current time, as it does for an empty value.
                ValneviaExceptionHandler.ManageException(e, false);
                return DateTime.Now;
            }
            catch (ArgumentException e)
            {
                ValneviaExceptionHandler.ManageException(e, false);
                return DateTime.Now;
            }
        }

        internal byte[] GetByteArraySetting(SettingKey settingKey, bool forceGetDefault = false)
        {
            var value = GetValue(settingKey, forceGetDefault);

            try
            {
                // Stored bytes are expected as Base64 text. Any decoding error is logged and
                // turned into an empty array, so callers cannot tell a bad value from an empty
                // one.
                return Convert.FromBase64String(value);
            }
            catch (Exception e)
            {
                ValneviaExceptionHandler.ManageException(e, false);
                return Array.Empty<byte>();
            }
        }

        internal string GetValue(SettingKey settingKey, bool forceGetDefault)
        {
            // When forceGetDefault is true, the key's built-in default is returned without opening
            // any database context.
            if (forceGetDefault)
                return settingKey.GetDefaultValue();

            if (settingKey.IsRemoteSetting())
            {
                using var dbContext = GetRemoteDbContext();
                // SingleOrDefault throws if the remote table holds more than one row for the key,
                // whereas the local branch below takes the first match. When no row exists, or its
                // Value is null, either branch returns the default.
                return dbContext.GlobalSettings
                .SingleOrDefault(s => s.SettingKey == settingKey)?.Value ?? settingKey.GetDefaultValue();
            }
            else
            {
                using var dbContext = GetLocalDbContext();
                return dbContext.GlobalSettings
                    .FirstOrDefault(s => s.SettingKey == settingKey)?.Value ?? settingKey.GetDefaultValue();
            }
        }

        /// <summary>
        /// This static router and the others below it pick the global or the user service by key
        /// type, so callers never choose a service themselves.
        /// </summary>
        internal static T GetSingle<T>(SettingKey settingKey, bool forceGetDefault = false) where T : struct, Enum
        {
            return settingKey.IsGlobalSettingKey()
                ? GlobalSettingService.Instance.GetSingleSetting<T>(settingKey, forceGetDefault)
                : UserService.Instance.GetSingleSetting<T>(settingKey, forceGetDefault);
        }

        internal static IEnumerable<T> GetMulti<T>(SettingKey settingKey, bool forceGetDefault = false) where T : struct, Enum
        {
            return !settingKey.IsGlobalSettingKey()
                ? UserService.Instance.GetMultiSetting<T>(settingKey, forceGetDefault)
                : GlobalSettingService.Instance.GetMultiSetting<T>(settingKey, forceGetDefault);
        }

        internal static bool GetBoolean(SettingKey settingKey, bool forceGetDefault = false)
        {
            return !settingKey.IsGlobalSettingKey()
                ? UserService.Instance.GetBooleanSetting(settingKey, forceGetDefault)
                : GlobalSettingService.Instance.GetBooleanSetting(settingKey, forceGetDefault);
        }

        internal static IEnumerable<bool> GetMultiBoolean(SettingKey settingKey, bool forceGetDefault = false)
        {
            return !settingKey.IsGlobalSettingKey()
                ? UserService.Instance.GetMultiBooleanSetting(settingKey, forceGetDefault)
                : GlobalSettingService.Instance.GetMultiBooleanSetting(settingKey, forceGetDefault);
        }

        internal static string GetString(SettingKey settingKey, bool forceGetDefault = false)
        {
            return !settingKey.IsGlobalSettingKey()
                ? UserService.Instance.GetStringSetting(settingKey, forceGetDefault)
                : GlobalSettingService.Instance.GetStringSetting(settingKey, forceGetDefault);
        }

        internal static int GetSingleInteger(SettingKey settingKey, bool forceGetDefault = false)
        {
            return !settingKey.IsGlobalSettingKey()
                ? UserService.Instance.GetSingleIntegerSetting(settingKey, forceGetDefault)
                : GlobalSettingService.Instance.GetSingleIntegerSetting(settingKey, forceGetDefault);
        }

        internal static DateTime GetDateTime(SettingKey settingKey, bool forceGetDefault = false)
        {
            return !settingKey.IsGlobalSettingKey()
                ? UserService.Instance.GetDateTimeSetting(settingKey, forceGetDefault)
                : GlobalSettingService.Instance.GetDateTimeSetting(settingKey, forceGetDefault);
        }

        internal static byte[] GetByteArray(SettingKey settingKey, bool forceGetDefault = false)
        {
            return !settingKey.IsGlobalSettingKey()
                ? UserService.Instance.GetByteArraySetting(settingKey, forceGetDefault)
                : GlobalSettingService.Instance.GetByteArraySetting(settingKey, forceGetDefault);
        }

        /// <summary>
        /// Validation runs before the lookup, so asking about a user key with no selected user
        /// throws ArgumentException instead of reading.
        /// </summary>
        internal static bool HasDefaultValue(SettingKey settingKey)
        {
            ValidateSettingKey(settingKey);

            return !settingKey.IsGlobalSettingKey()
                ? UserService.Instance.IsSettingDefaultValue(settingKey)
                : GlobalSettingService.Instance.IsSettingDefaultValue(settingKey);
        }

        internal static void ResetSettingToDefault(SettingKey settingKey)
        {
            ValidateSettingKey(settingKey);

            if (settingKey.IsGlobalSettingKey())
                GlobalSettingService.Instance.ResetSetting(settingKey);
            else
                UserService.Instance.ResetSetting(settingKey);
        }

        /// <summary>
        /// This is a thin awaiting wrapper; it shares validation and routing with
        /// ResetSettingToDefaultAsyncTask.
        /// </summary>
        internal static async Task ResetSettingToDefaultAsync(SettingKey settingKey) => await ResetSettingToDefaultAsyncTask(settingKey);

        internal static async Task ResetSettingToDefaultAsyncTask(SettingKey settingKey)
        {
            ValidateSettingKey(settingKey);

            if (settingKey.IsGlobalSettingKey())
                await GlobalSettingService.Instance.ResetSettingAsyncTask(settingKey);
            else
                await UserService.Instance.ResetSettingAsyncTask(settingKey);
        }

        /// <summary>
        /// The elements are passed unchanged to the chosen service, which is responsible for
        /// turning them into stored text.
        /// </summary>
        internal static void UpdateSetting<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            ValidateSettingKey(settingKey);

            if (settingKey.IsGlobalSettingKey())
                GlobalSettingService.Instance.UpdateGlobalSetting(settingKey, writeLog, elements);
            else
                UserService.Instance.UpdateUserSetting(settingKey, writeLog, elements);
        }

        /// <summary>
        /// Validation throws before anything is dispatched, so a user key with no selected user
        /// raises the exception inside the returned task.
        /// </summary>
        internal static async Task UpdateSettingAsyncTask<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            ValidateSettingKey(settingKey);

            if (settingKey.IsGlobalSettingKey())
                GlobalSettingService.Instance.UpdateGlobalSettingAsyncTask(settingKey, writeLog, elements);
            else
                UserService.Instance.UpdateUserSettingAsync(settingKey, writeLog, elements);
        }

        /// <summary>
        /// Eighteen keys are reset one after another in the order listed. Any of them that is a
        /// user key throws while no user is selected, and the keys after it are then left unreset.
        /// </summary>
        internal static async Task ResetSettingToDefaultForMyValneviaLogoutAsync()
        {
            await ResetSettingToDefaultAsync(SettingKey.FullOutputUnit);
            await ResetSettingToDefaultAsync(SettingKey.VolumeUnit);
            await ResetSettingToDefaultAsync(SettingKey.GraphDataUnit);
            await ResetSettingToDefaultAsync(SettingKey.FullOutputChartXAxisKnob);
            await ResetSettingToDefaultAsync(SettingKey.FullOutputChartYAxisKnob);
            await ResetSettingToDefaultAsync(SettingKey.PredictionEquationWithSafetyMargins);
            await ResetSettingToDefaultAsync(SettingKey.DemographicDeterminantsUnit);
            await ResetSettingToDefaultAsync(SettingKey.SignalQualityIsImplemented);
            await ResetSettingToDefaultAsync(SettingKey.PredictionEquation);
            await ResetSettingToDefaultAsync(SettingKey.ATPSORT);
            await ResetSettingToDefaultAsync(SettingKey.Customer);
            await ResetSettingToDefaultAsync(SettingKey.UseInternalMyValneviaAccount);
            await ResetSettingToDefaultAsync(SettingKey.Spirometry_User_Email);
            await ResetSettingToDefaultAsync(SettingKey.PasswordReset);
            await ResetSettingToDefaultAsync(SettingKey.PasswordResetDate);
            await ResetSettingToDefaultAsync(SettingKey.ResetWaitDate);
            await ResetSettingToDefaultAsync(SettingKey.PredictionEquationSelectionPolicy);
            await ResetSettingToDefaultAsync(SettingKey.AtsStandardSelectionPolicy);
        }

        internal static async Task UpdateSettingAsync<T>(SettingKey settingKey, bool writeLog, params T[] elements)
        {
            await UpdateSettingAsyncTask(settingKey, writeLog, elements);
        }

        /// <summary>
        /// Global keys pass without a check. User keys need a non-zero UserHelper.SelectedUserID,
        /// because that ID is what the user service works against.
        /// </summary>
        private static void ValidateSettingKey(SettingKey settingKey)
        {
            if (!settingKey.IsGlobalSettingKey() && UserHelper.SelectedUserID == 0)
            {
                throw new ArgumentException("This setting can't be updated without a selected user!");
            }
        }

        internal static bool IsUsingInternalAccount()
        {
            var email = GetString(SettingKey.Spirometry_User_Email);
            // The stored email is compared without regard to case, matching either a domain
            // fragment anywhere in the text or one full address. A null value would fail at
            // Contains rather than return false.
            return email.Contains("@company.example", StringComparison.InvariantCultureIgnoreCase) || email.Equals("internal.user@mail.example", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Merges parameter codes into per-user list settings, adding only codes that are not
        /// already stored and writing back only the keys that changed, all in one batch call. Every
        /// failure is logged with ManageException and swallowed, so callers get no signal of
        /// partial or failed updates.
        /// </summary>
        internal static void CheckIfParametersSettedBulk(Dictionary<SettingKey, ParameterCode[]> settingsToUpdate)
        {
            // Early return if empty
            if (settingsToUpdate == null || settingsToUpdate.Count == 0)
                return;

            try
            {
                // Get all setting keys to fetch
                var settingKeys = settingsToUpdate.Keys.ToArray();

                if (settingKeys.Length == 0)
                    return;

                // This check logs and returns instead of calling ValidateSettingKey, which would
                // throw; it applies to every key in the batch, global or not.
                if (UserHelper.SelectedUserID == 0)
                {
                    var ex = new InvalidOperationException("Cannot update user settings without a selected user.");
                    ValneviaExceptionHandler.ManageException(ex, false);
                    return;
                }

                // Fetch all user settings
                Dictionary<SettingKey, List<ParameterCode>> existingParametersBySettingKey;

                try
                {
                    // All requested keys are read in one call, so the merge below needs no further
                    // reads per key.
                    existingParametersBySettingKey = UserService.Instance.GetUserSettingsFromDb(settingKeys);
                }
                catch (Exception dbEx)
                {
                    var ex = new Exception("Error reading user settings from database.", dbEx);
                    ValneviaExceptionHandler.ManageException(ex, false);
                    return;
                }

                // Process each setting
                var updatedSettings = new Dictionary<SettingKey, ParameterCode[]>();

                foreach (var kvp in settingsToUpdate)
                {
                    try
                    {
                        var settingKey = kvp.Key;
                        var newParametersToBeAdded = kvp.Value;

                        // Skip if no new parameters to add
                        if (newParametersToBeAdded == null || newParametersToBeAdded.Length == 0)
                            continue;

                        // Get existing parameters or create new list
                        if (!existingParametersBySettingKey.TryGetValue(settingKey, out List<ParameterCode>? existingParameters))
                        {
                            // A key that has no stored list starts from an empty list, so all of
                            // its new codes count as changes.
                            existingParameters = new List<ParameterCode>();
                        }

                        // Track if any changes were made
                        bool hasChanges = false;

                        // Add new parameters if they don't already exist
                        foreach (var newParameter in newParametersToBeAdded)
                        {
                            // The Contains check also stops duplicates inside the new array. For
                            // example, stored [A, B] merged with new [B, C, C] becomes [A, B, C]
                            // and is marked changed, while new [A] alone leaves the key out of the
                            // update.
                            if (!existingParameters.Contains(newParameter))
                            {
                                existingParameters.Add(newParameter);
                                hasChanges = true;
                            }
                        }

                        // Only mark for update if there were actual changes
                        if (hasChanges)
                        {
                            // The list taken from the fetched dictionary is changed in place, and
                            // only a snapshot array of it is queued for saving.
                            updatedSettings[settingKey] = existingParameters.ToArray();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Log error for this specific setting but continue processing others
                        var wrappedEx = new Exception($"Error processing user setting {kvp.Key}.", ex);
                        // A failure on one key is logged and the loop goes on, so the other keys
                        // can still be saved.
                        ValneviaExceptionHandler.ManageException(wrappedEx, false);
                    }
                }

                // Batch update all modified settings
                if (updatedSettings.Count > 0)
                {
                    try
                    {
                        // Nothing is written when no key changed, which avoids a database round
                        // trip for a no-op merge.
                        UserService.Instance.UpdateMultipleUserSettings(updatedSettings);
                    }
                    catch (Exception dbEx)
                    {
                        var wrappedEx = new Exception("Error saving user settings to database.", dbEx);
                        ValneviaExceptionHandler.ManageException(wrappedEx, false);
                    }
                }
            }
            catch (Exception ex)
            {
                var wrappedEx = new Exception("Unexpected error in CheckIfParametersSettedBulk.", ex);
                ValneviaExceptionHandler.ManageException(wrappedEx, false);
            }
        }

        /// <summary>
        /// Turns comma-separated text into codes while tolerating bad input: tokens are trimmed,
        /// and blank, non-numeric and undefined entries are dropped. For example, " 3, ,x,5" yields
        /// the codes for 3 and 5 if both are defined. Null or whitespace text returns an empty
        /// list.
        /// </summary>
        protected static List<ParameterCode> ParseParameterCodes(string value)
        {
            var result = new List<ParameterCode>();

            if (string.IsNullOrWhiteSpace(value))
                return result;

            try
            {
                foreach (var tmpValue in value.Split(','))
                {
                    if (string.IsNullOrWhiteSpace(tmpValue))
                        continue;

                    try
                    {
                        // TryParse keeps non-numeric tokens from throwing, so the inner catch only
                        // handles unexpected failures in the enum mapping.
                        if (int.TryParse(tmpValue.Trim(), out int intValue))
                        {
                            var nullableParameterCode = EnumUtility<ParameterCode>.FromInt(intValue);
                            if (nullableParameterCode != null)
                            {
                                result.Add(nullableParameterCode.Value);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        var wrappedEx = new Exception($"Error parsing parameter code '{tmpValue}'.", ex);
                        ValneviaExceptionHandler.ManageException(wrappedEx, false);
                    }
                }
            }
            catch (Exception ex)
            {
                var wrappedEx = new Exception($"Error parsing parameter codes from value '{value}'.", ex);
                ValneviaExceptionHandler.ManageException(wrappedEx, false);
            }

            return result;
        }

        /// <summary>
        /// Both arguments are hash sets, so adding a code that is already present changes neither
        /// of them.
        /// </summary>
        internal static void AddParameterInLists(ParameterCode parameter, HashSet<ParameterCode> selectedParameters, HashSet<ParameterCode> allParameters)
        {
            allParameters.Add(parameter);
            selectedParameters.Add(parameter);
        }

        /// <summary>
        /// Gets the ATS standard to use based on device capabilities and user preferences.
        /// </summary>
        /// <param name="deviceAtsStandardSupported">The ATS standard(s) supported by the connected device.</param>
        /// <returns>The resolved ATS standard to use for measurements and predictions.</returns>
        public static AtsStandard GetAtsStandardToUse(AtsStandard? deviceAtsStandardSupported)
        {
            // When the device reports either listed standard, the user's stored AtsStandard
            // setting decides, and the device value is not consulted further.
            if (deviceAtsStandardSupported is AtsStandard.ATS_2005_2019 or AtsStandard.ATS_2019)
            {
                var userSelectedAtsStandard = GetSingle<AtsStandard>(SettingKey.AtsStandard);
                return userSelectedAtsStandard;
            }

            // Any other device value is returned as it is, and a null device value becomes
            // default(AtsStandard).
            return deviceAtsStandardSupported.GetValueOrDefault();
        }
    }
}
