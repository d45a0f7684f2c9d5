/*
 * Declares networked user management: listing users, reading a password hint, logging in, setting
 * the super admin password, changing passwords, and adding or deleting users. It also lists the
 * computers in use and blacklists one by name. Most user operations report their outcome through
 * result enums from the Net.Enum namespace.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork.Net.Dtos;
using DrataRa.Interfaces.UnitsOfWork.Net.Enum;

namespace DrataRa.Interfaces.UnitsOfWork.Net
{
    public interface INetLoginUserUnitOfWork
    {
        Task<List<NetUserDto>> GetAllUsersAsync();
        Task<string?> GetPasswordHintByUserName(string userName);
        NetUserDto? GetUserById(int userId);
        Task<int> SaveSuperAdminPasswordAsync(string password, string passwordHint);
        /// <summary>
        /// The login outcome is returned paired with an int.
        /// </summary>
        Task<(NetUserLoginResult, int)> UserLoginAsync(string userName, string password);
        Task<NetUserChangePasswordResult> ChangeUserPasswordAsync(string userName, string oldPassword, string newPassword, string newPasswordHint, bool checkPassword = true);
        Task<AddNewUserResult> AddNewUserAsync(string userName, string password, string passwordHint, bool resumeIfDeleted = false);
        Task<DeleteUserResult> DeleteUserAsync(string userName);
        string GetSuperAdminUserName();
        Task<List<PcUsedDto>> GetPcUsedListAsync();
        Task PutPcInBlackListAsync(string pcName);
    };
}
