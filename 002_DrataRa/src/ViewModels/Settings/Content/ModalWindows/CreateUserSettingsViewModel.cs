/*
 * Holds the fields of the create and edit user dialogs: name, password, hint and a role chosen
 * from the user types sorted by localized description. When VersionUtility.IsNetVersion is true,
 * the role is fixed to the kinesiologist type and cannot be changed. UserAlreadyExist checks the
 * stored users for a name clash, ignoring case and surrounding whitespace.
 */
using SyviVia.Enums;
using System;
using System.Collections.Generic;
using DrataRa.Enums;
using System.Linq;
using DrataRa.Helpers.Enums;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Services;

namespace DrataRa.ViewModels.Settings.Content.ModalWindows
{
	internal class CreateUserSettingsViewModel : DesertViewModel
	{
		private readonly IUserUnitOfWork _unitOfWork;
		
		public CreateUserSettingsViewModel(IUserUnitOfWork unitOfWork)
		{
			_unitOfWork = unitOfWork;
			
			if (VersionUtility.IsNetVersion)
			{
				IsPossibleChangeRole = false;
				// This runs after the field initializers, so Roles is already sorted here, and
				// First throws if that list lacks the kinesiologist type.
				Role = Roles.First(r => r.EnumElement == UserType.Kinesiologist);
			}
		}
		
		private bool _isModifiedPasswordOnEditing;
		public bool IsModifiedPasswordOnEditing
		{
			get => _isModifiedPasswordOnEditing;
			set => ChangeProperty(ref _isModifiedPasswordOnEditing, value);
		}
		
		/// <summary>
		/// Holds the replacement password, which EditUser reads only when
		/// IsModifiedPasswordOnEditing is true.
		/// </summary>
		public string ModifiedPasswordOnEditing { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }

		private string _passwordHint;
		public string PasswordHint
		{
			get => _passwordHint;
			set => ChangeProperty(ref _passwordHint, value);
		}

		private List<EnumObject<UserType>> _roles = EnumsLists.UserTypeList.OrderBy(e => e.LocalizedDescription).ToList();
		public List<EnumObject<UserType>> Roles
		{
			get => _roles;
			set => ChangeProperty(ref _roles, value);
		}
		
		private EnumObject<UserType> _role;
		public EnumObject<UserType> Role
		{
			get => _role;
			set => ChangeProperty(ref _role, value);
		}
		
		private bool _isPossibleChangeRole = true;
		public bool IsPossibleChangeRole
		{
			get => _isPossibleChangeRole;
			set => ChangeProperty(ref _isPossibleChangeRole, value);
		}
		
		/// <summary>
		/// Both sides are trimmed and compared case-insensitively, so a stored name " Nurse1 "
		/// matches "nurse1".
		/// </summary>
		internal bool UserAlreadyExist(string userName) => _unitOfWork.GetAllUsers()
		                                                              .Exists(user => user.Username.Trim()
		                                                                                  .Equals(userName.Trim(),
		                                                                                          StringComparison
			                                                                                          .InvariantCultureIgnoreCase));
	}
}
