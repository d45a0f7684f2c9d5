/*
 * Maps the firmware_update section of a JSON configuration onto typed properties through
 * Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;

namespace DrataRa.Services.Device.Json
{
    internal class ProductionConfiguration
    {
        [JsonProperty(PropertyName = "firmware_update")]
        public FirmwareUpdate firmwareUpdate { get; set; }

        internal class FirmwareUpdate
        {
            /// <summary>
            /// Stays true when the JSON omits verify_flash.
            /// </summary>
            [JsonProperty(PropertyName = "verify_flash")]
            public bool VerifyFlash { get; set; } = true;
        }

    }
}
