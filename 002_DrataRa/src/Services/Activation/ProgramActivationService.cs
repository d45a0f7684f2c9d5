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
