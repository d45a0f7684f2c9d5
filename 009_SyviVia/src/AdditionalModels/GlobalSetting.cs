using SyviVia.Enums;
using SyviVia.Interfaces;
using BradeRio;
using System.Linq;

namespace SyviVia.AdditionalModels
{
    /// <summary>
    /// Generic Setting class, it represents both the Global App Settings and also the User preferences
    /// </summary>
    public class GlobalSetting : BaseModel
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public GlobalSetting() { }

        /// <summary>
        /// Setting Key for this setting
        /// </summary>
        public SettingKey SettingKey { get; set; }

        /// <summary>
        /// Setting value for this settings
        /// </summary>
        public string Value { get; set; }
        
        /// <summary>
        /// Indicates if this setting has been changed from the default value
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Id of the user which this setting refers to
        /// If null is a global settings not related to any user
        /// </summary>
        public int? UserId { get; set; }
    }
}
