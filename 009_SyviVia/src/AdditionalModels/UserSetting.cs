using SyviVia.Enums;
using BradeRio;

namespace SyviVia.AdditionalModels
{
    /// <summary>
    /// Class that represents user preferences
    /// </summary>
    public class UserSetting : GlobalSetting
    {
        /// <summary>
        /// User of this setting
        /// </summary>
        public virtual User User { get; set; }
    }
}
