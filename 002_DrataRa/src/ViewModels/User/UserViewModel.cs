/*
 * Holds one user's editable data for binding, including credentials, type, flags and a settings
 * list. UserTypeString turns the selected enum object into display text.
 */
using System;
using System.Collections.Generic;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using ValneviaUtilities.ViewModels;
using DrataRa.Enums;

namespace DrataRa.ViewModels.User
{
    public class UserViewModel : BaseViewModel
    {
        public virtual EnumObject<UserType> UserTypeSelectedValue { get; set; }

        /// <summary>
        /// Gives an empty string when no type is selected. Otherwise it gives the custom string of
        /// the selected enum element. It is read-only and is not linked to the separate UserType
        /// property.
        /// </summary>
        public string UserTypeString
        {
            get
            {
                if (UserTypeSelectedValue == null)
                {
                    return "";
                }
                return UserTypeSelectedValue.EnumElement.ToCustomString();
            }
        }

        public virtual string Username { get; set; }

        public virtual string Password { get; set; }

        public string PasswordHint { get; set; }

        public bool IsSuperUser { get; set; }

        public UserType UserType { get; set; }

        public bool MustChangePassword { get; set; }

        public int Id { get; set; }

        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Starts as an empty list, so callers can add settings without a null check.
        /// </summary>
        public virtual List<UserSetting> Settings { get; set; } = new List<UserSetting>();

        public UserViewModel()
        {
        }
    }
}
