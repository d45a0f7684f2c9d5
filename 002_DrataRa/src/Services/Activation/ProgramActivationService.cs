using Newtonsoft.Json;

namespace DrataRa.Services.Activation
{
    public class ConfigurationFile
    {
        [JsonProperty(PropertyName = "auth")]
        public Auth Auth { get; set; }
    }

    public class Auth
    {
        [JsonProperty(PropertyName = "username")]
        public string Username { get; set; }
        
        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
    }

    public class NetLicenceStructure
    {
        [JsonProperty("daysOfValidity")]
        public int DaysOfValidity { get; set; }

        [JsonProperty("numbersOfActivablePC")]
        public int NumbersOfActivablePC { get; set; }

        [JsonProperty("numbersOfActivatedPC")]
        public int NumbersOfActivatedPC { get; set; } = 0;

        [JsonProperty("owner")]
        public string Owner { get; set; }

        [JsonProperty("activationDate")]
        public DateTime ActivationDate { get; set; }
        
        public DateTime ExpirationDate => ActivationDate.AddDays(DaysOfValidity);
    }
}

namespace DrataRa.Services.Activation
{
    using System.IO;
    using SyviVia.AdditionalModels;
    using SyviVia.Enums;
    using ValneviaUtilities;
    using DrataRa.Helper;
    using DrataRa.Helpers.Services;
    using DrataRa.Views;

    /// <summary>A program id of this PC, as the activation server and the activation keys know it.</summary>
    public class ProgramId
    {
        public ProgramId(string id) => Id = id;

        public string Id { get; }
    }

    /// <summary>
    /// Activation of this PC: its program ids, the activation key (checked against this PC's program id), the
    /// registration check through the web API and the recovery password an operator gives for the password program id.
    /// </summary>
    public class ProgramActivationService
    {
        private static ProgramActivationService _instance;

        public static ProgramActivationService Instance => _instance ??= new ProgramActivationService();

        public Task<ProgramId> GetProgramIdForActivation() => Task.FromResult(new ProgramId(GetOrCreateProgramId(SettingKey.Program_Id_For_Activation, ProgramIDutility.ProgramID_Type.Activation)));

        /// <summary>Offline activation: the key must match this PC's activation program id.</summary>
        public async Task<bool> CheckActivationCode(string activationCode)
        {
            if (string.IsNullOrEmpty(activationCode) || !ProgramIDutility.CheckKey((await GetProgramIdForActivation()).Id, activationCode))
                return false;

            await SettingService.UpdateSettingAsync(SettingKey.Activation_Code, true, activationCode);
            await SettingService.UpdateSettingAsync(SettingKey.Activation_Date, true, DateTime.Now);
            return true;
        }

        /// <summary>The stored activation key, checked with the activation server (offline: against this PC).</summary>
        public async Task<bool> CheckRegistration(bool checkOnline)
        {
            string activationCode = SettingService.GetString(SettingKey.Activation_Code);
            if (string.IsNullOrEmpty(activationCode))
                return false;

            string programId = (await GetProgramIdForActivation()).Id;
            return checkOnline
                ? await DrataRaWebApiService.Instance.CheckActivationCode(programId, activationCode)
                : ProgramIDutility.CheckKey(programId, activationCode);
        }

        /// <summary>Activation with the key of the configuration file the installer may leave beside the program.</summary>
        public async Task<bool> ActivateWithConfigurationFile()
        {
            if (!File.Exists(ValneviaFilePaths.ValneviaSpiroConfigurationFilePath))
                return false;

            ConfigurationFile file = Newtonsoft.Json.JsonConvert.DeserializeObject<ConfigurationFile>(await File.ReadAllTextAsync(ValneviaFilePaths.ValneviaSpiroConfigurationFilePath));
            string activationCode = file?.Auth?.Password;
            if (string.IsNullOrEmpty(activationCode))
                return false;

            return await DrataRaWebApiService.Instance.CheckActivationCode((await GetProgramIdForActivation()).Id, activationCode);
        }

        /// <summary>The recovery password an operator computes from this PC's password program id.</summary>
        public bool CheckRecoveryPassword(User user, string password)
        {
            if (user == null || string.IsNullOrEmpty(password))
                return false;

            return ProgramIDutility.CheckKey(GetOrCreateProgramId(SettingKey.Program_Id_For_Password, ProgramIDutility.ProgramID_Type.Password), password);
        }

        /// <summary>Gives the user the password program id to ask the operator for a recovery password.</summary>
        public Task HandlePasswordForgottenRequest(User user)
        {
            string programId = GetOrCreateProgramId(SettingKey.Program_Id_For_Password, ProgramIDutility.ProgramID_Type.Password);
            ValneviaMessageBox.Instance.ShowInfoMessage($"{user?.Username}: {programId}");
            return Task.CompletedTask;
        }

        public static void CheckIfAdvertisementMustBeShown(string promotionalMessage)
        {
            if (string.IsNullOrWhiteSpace(promotionalMessage) || AdvertisementService.FreeUserAlreadyAvertisedWithPromotional)
                return;

            AdvertisementService.ShowPromotionalPopup(promotionalMessage);
            AdvertisementService.FreeUserAlreadyAvertisedWithPromotional = true;
        }

        private static string GetOrCreateProgramId(SettingKey settingKey, ProgramIDutility.ProgramID_Type type)
        {
            string programId = SettingService.GetString(settingKey);
            if (ProgramIDutility.IsProgramIdGeneratedFromCurrentCpu(programId))
                return programId;

            programId = ProgramIDutility.GenerateProgramID(type);
            SettingService.UpdateSetting(settingKey, true, programId);
            return programId;
        }
    }
}
