/*
 * Wraps one PC entry from PcUsedDto for display. It shows the PC name, program id, last login time
 * and blacklist state, and offers a command that raises OnPutInBlacklist with the PC name for the
 * owner to handle.
 */
using System;
using System.Globalization;
using DrataRa.Interfaces.UnitsOfWork.Net.Dtos;
using DrataRa.Properties;

namespace DrataRa.ViewModels.UserManagement
{
    public class ValneviaSpiroNetLicenseItemViewModel : DesertViewModel
    {
        public string PcName { get; set; } = string.Empty;

        public string Pid { get; set; } = string.Empty;

        public ValneviaSpiroNetLicenseItemViewModel(PcUsedDto dto)
        {
            PcName = dto.PcName;
            Pid = dto.Pid;
            LastLoginDate = dto.LastLoginDate;
            IsInBlackList = dto.IsInBlackList;
        }

        public event Action<string> OnPutInBlacklist;

        public DateTime? LastLoginDate { get; set; }

        public bool IsInBlackList { get; set; }

        /// <summary>
        /// Computed on each read as the inverse of IsInBlackList.
        /// </summary>
        public bool CanBeBlacklist => !IsInBlackList;

        public string LastLoginDateAsString => GetLastLoginDateAsString();

        public SimpleCommand PutInBlackListCommand => new SimpleCommand(new Action(PutInBlackList));

        private void PutInBlackList()
        {
            OnPutInBlacklist?.Invoke(PcName);
        }

        /// <summary>
        /// Uses a fixed day-first, 24-hour pattern with the current culture. A null LastLoginDate
        /// gives the not-connected text instead.
        /// </summary>
        private string GetLastLoginDateAsString()
        {
            if (LastLoginDate.HasValue)
            {
                return LastLoginDate.Value.ToString("dd/MM/yyyy HH:mm", CultureInfo.CurrentCulture);
            }
            return AppResources4.ValneviaSpiroNetUserNotConnected;
        }
    }
}
