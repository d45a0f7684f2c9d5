using SyviVia.Enums;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Security;

namespace SyviVia.AdditionalModels
{
    /// <summary>
    /// Class to store users of the app
    /// </summary>
    public class User : BaseModel
    {
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public User() 
        {
        }

       
        /// <summary>
        /// Type (role) of the user
        /// </summary>
        public UserType UserType { get; set; }
        
        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }
        
        /// <summary>
        /// Password
        /// </summary>
        public string Password { get; set; }
        
        /// <summary>
        /// Hint for password recover
        /// </summary>
        public string PasswordHint { get; set; }
        
        /// <summary>
        /// Flag to indicate Super User
        /// Only one user in the database must have this flag to True
        /// </summary>
        public bool IsSuperUser { get; set; }
        
        /// <summary>
        /// Flag to indicate that the user must change the password in the next login
        /// </summary>
        public bool MustChangePassword { get; set; }
        
        /// <summary>
        /// Pid associated with the user
        /// </summary>
        public string? Pid { get; set; }
        
        /// <summary>
        /// Last login date for the user
        /// </summary>
        public DateTime? LastLoginDate {  get; set; }
        
        /// <summary>
        /// Optional pcName where the user is registered
        /// </summary>
        public string? PcName { get; set; }  
        
        /// <summary>
        /// List of settings associated with this user
        /// </summary>
        public virtual List<UserSetting> Settings { get; set; }

        public virtual List<LogEntry> LogEntries { get; set; } = new List<LogEntry>();
    }
}
