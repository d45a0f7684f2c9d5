/*
 * Keeps error reports queued in one JSON file: each add reads the whole queue, appends, and
 * rewrites it, and a send pass posts every queued report, then rewrites the file without those the
 * service reports saved. Every path starts with GetCurrentPendingErrors, which yields an empty
 * list when the file is missing or older than a fixed cutoff.
 */
using System.IO;
using SyviVia.Enums;
using IxvaNia.V1;
using ValneviaUtilities;
using Newtonsoft.Json;
using System.Globalization;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Services;
using System.Net.Http;
using System.Text;

namespace DrataRa.Helper.Utilities
{
    internal static class PendingErrorsUtility
    {
        /// <summary>
        /// The path is joined by plain concatenation, so the folder value must already end in a
        /// separator.
        /// </summary>
        private static readonly string PendingErrorsFileName = ValneviaFilePaths.ValneviaSpiroMainAppDataFolder + "pending_errors.json";

        #region PendingErrorsFile

        /// <summary>
        /// Appends in argument order after the existing entries; with no arguments the file is
        /// still rewritten unchanged.
        /// </summary>
        internal static void AddErrorToFile(params ApplicationErrorRequest[] errorRequests)
        {
            List<ApplicationErrorRequest> pendingErrors = GetCurrentPendingErrors();
            pendingErrors.AddRange(errorRequests);
            SaveErrorsToFile(pendingErrors);
        }

        internal static void AddErrorToFile(Exception exception)
        {
            string specializedServiceName = SettingService.GetString(SettingKey.SPECIALIZED_SERVICE_NAME, false);
            string programID = SettingService.GetString(SettingKey.Program_Id_For_Activation, false);
            // A generated activation-type ID is used for this report only and is not stored in
            // settings here.
            if (string.IsNullOrEmpty(programID)) programID = ProgramIDutility.GenerateProgramID(ProgramIDutility.ProgramID_Type.Activation);
            ApplicationErrorRequest errorRequest = new ApplicationErrorRequest(exception, specializedServiceName, programID);
            AddErrorToFile(errorRequest);
        }

        internal static List<ApplicationErrorRequest> GetCurrentPendingErrors()
        {
            // If the file doesn't exist return an empty list
            if (!File.Exists(PendingErrorsFileName)) return new List<ApplicationErrorRequest>();

            // If the file was written before 2024-09-11, rename it and return an empty list
            if (File.GetLastWriteTime(PendingErrorsFileName).Date < new DateTime(2024, 9, 11))
            {
                // After the move no queue file remains, so the next add starts a fresh file from
                // an empty list.
                File.Move(PendingErrorsFileName, PendingErrorsFileName + ".oldversion");
                return new List<ApplicationErrorRequest>();
            }

            // Read the file and deserialize it into a List 
            string content = File.ReadAllText(PendingErrorsFileName);
            return JsonHelper.DeserializeJsonArray<ApplicationErrorRequest>(content);
        }

        internal static async Task SendPendingErrorsToWebApi()
        {
            List<ApplicationErrorRequest> pendingErrors = GetCurrentPendingErrors();
            var errorToDelete = new List<ApplicationErrorRequest>();
            using HttpClient client = new HttpClient();
            var appVersion = VersionUtility.ProductVersionNumber(true);
            var langTag = ((CultureInfo)CultureConfiguration.CurrentChosenLanguage).Name;
            client.DefaultRequestHeaders.Add("X-VALNEVIA-Software-Version", appVersion);
            client.DefaultRequestHeaders.Add("X-VALNEVIA-Software-OS", "windows");
            client.DefaultRequestHeaders.Add("Accept", "application/json,application/octet-stream");
            client.DefaultRequestHeaders.Add("X-Lang", langTag);
            client.DefaultRequestHeaders.Add("X-VALNEVIA-Errors-Api-key", "YOUR_ERRORS_API_KEY");

            // Reports are posted one at a time; a non-success status leaves a report queued for a
            // later pass, and an exception here ends the method before the file is rewritten.
            foreach (var error in pendingErrors)
            {
                var jsonStringContent = JsonConvert.SerializeObject(error);

                var response = await client.PostAsync($"https://api.vendor.example/api/apps/valnevia-spiro/old/error", new StringContent(jsonStringContent, Encoding.UTF8, "application/json"));

                if (response.IsSuccessStatusCode)
                {
                    var applicationErrorResponse = JsonConvert.DeserializeObject<ApplicationErrorResponse>(response.Content.ReadAsStringAsync().Result);
                    // Only an explicit Saved value of true marks a report for removal; a null body
                    // or Saved false keeps it queued.
                    if (applicationErrorResponse?.Saved == true) errorToDelete.Add(error);
                }
            }

            // Re-read the queue so reports added while sending are kept.
            pendingErrors = GetCurrentPendingErrors();
            foreach (var error in errorToDelete)
            {
                // Entries are matched by DateAndTime, not by reference, so the first queued entry
                // with that timestamp is removed.
                var errorFound = pendingErrors.FirstOrDefault(e => e.DateAndTime == error.DateAndTime);
                if (errorFound != null) pendingErrors.Remove(errorFound);
            }

            // The file is rewritten even when nothing was sent or removed.
            SaveErrorsToFile(pendingErrors);
        }

        private static void SaveErrorsToFile(List<ApplicationErrorRequest> errorRequests)
        {
            string jsonContent = JsonHelper.SerializeJsonArray(errorRequests);
            // WriteAllText replaces the whole file, so the list passed in must be the complete
            // queue.
            File.WriteAllText(PendingErrorsFileName, jsonContent);
        }
        #endregion PendingErrorsFile
    }
}
