/*
 * Manages application login users kept in the MySQL context: listing, hint lookup, login checks,
 * password changes, adding and soft-deleting users, and setting the super-admin password, plus a
 * PC blacklist kept in an encrypted global setting. Each user method resolves its own
 * DrataRaMySqlDbContext from the dependency injector and disposes it in a finally block, so no
 * context is shared between calls. Passwords are trimmed, encrypted with ValneviaEncrypter under
 * EncryptKey, and compared in encrypted form. Users are soft-deleted through the Deleted flag.
 * Logins and admin saves stamp the user with a Pid read from StartupDbContext and cached in _pid.
 */
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using BradeRio;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Exceptions;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork.Net;
using DrataRa.Interfaces.UnitsOfWork.Net.Dtos;
using DrataRa.Interfaces.UnitsOfWork.Net.Enum;
using DrataRaMySql.DbContexts;
using DrataRaMySql.Exceptions;
using PelnoRia.DbContexts;
using PelnoRia.Models;
using ValneviaSecurity;
using System;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;
using SeltaVel;

namespace DrataRa.Services.UnitsOfWork.Net
{
    public class NetLoginUserUnitOfWork : INetLoginUserUnitOfWork
    {
        /// <summary>
        /// Cache for GetCurrentPid; it stays empty until first use, and because an empty value
        /// fails the IsNullOrEmpty check, a missing startup Pid is looked up again on the next
        /// call.
        /// </summary>
        private string _pid;
        
        /// <summary>
        /// The same key is passed to every Encrypt and Decrypt call here, for user passwords and
        /// for the PC list setting alike.
        /// </summary>
        private const string EncryptKey = "ENCRYPT_KEY_PLACEHOLDER####ENCRYPT_IV_PLACEHOLDER";

        /// <summary>
        /// Loads all users whose Deleted flag is false and maps each to a NetUserDto, including the
        /// password hint and the super-user flag as IsAdmin.
        /// </summary>
        public async Task<List<NetUserDto>> GetAllUsersAsync()
        {
            var dbContext = DrataRaDependencyInjector.Instance.Resolve<DrataRaMySqlDbContext>();
            try
            {
                List<User> usersResult = await dbContext.Users.Where(u => !u.Deleted)
                                                              .ToListAsync();
                List<NetUserDto> result = new List<NetUserDto>();

                foreach (var user in usersResult)
                {
                    var netUserDto = new NetUserDto()
                    {
                        UserName = user.Username,
                        CreationDate = user.CreationDate,
                        LastLoginDate = user.LastLoginDate,
                        Hint = user.PasswordHint,
                        IsAdmin = user.IsSuperUser
                    };

                    result.Add(netUserDto);
                }

                return result;
            }
            finally
            {
                // Disposing in finally releases the context even when the query throws.
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }

        /// <summary>
        /// Returns null both when no active user has this name and when the user's stored hint is
        /// null, so callers cannot tell these cases apart.
        /// </summary>
        public async Task<string> GetPasswordHintByUserName(string userName)
        {
            var dbContext = DrataRaDependencyInjector.Instance.Resolve<DrataRaMySqlDbContext>();

            try
            {
                User user = await dbContext.Users.FirstOrDefaultAsync(u => u.Username == userName && !u.Deleted);

                if (user == null) return null;

                return user.PasswordHint;
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }

        /// <summary>
        /// Synchronous lookup by Id; unlike the name lookups it does not filter on Deleted, so a
        /// soft-deleted user is still returned.
        /// </summary>
        public NetUserDto GetUserById(int userId)
        {
            using (var dbContext = DrataRaDependencyInjector.Instance.Resolve<DrataRaMySqlDbContext>())
            {
                var user = dbContext.Users.FirstOrDefault(u => u.Id == userId);

                if (user == null) return null;

                return new NetUserDto()
                {
                    UserName = user.Username,
                    CreationDate = user.CreationDate,
                    LastLoginDate = user.LastLoginDate,
                    Hint = user.PasswordHint,
                    IsAdmin = user.IsSuperUser
                };
            }
        }

        /// <summary>
        /// Returns the super-admin's Id after a successful save, or 0 when the password is blank or
        /// nothing was written.
        /// </summary>
        public async Task<int> SaveSuperAdminPasswordAsync(string password, string passwordHint)
        {
            if (string.IsNullOrWhiteSpace(password)) return 0;

            var dbContext = DrataRaDependencyInjector.Instance.Resolve<DrataRaMySqlDbContext>();
            try
            {
                // A row counts as admin if it carries the super-user flag or the fixed admin name,
                // so a row with that name but no flag is also updated instead of creating a second
                // one.
                List<User> adminUsersList = await dbContext.Users
                                                           .Where(u => u.IsSuperUser || u.Username == "MIRSPIRO")
                                                           .Where(u => !u.Deleted)
                                                           .ToListAsync();
                // Two or more active matches raise TooManyAdminException before anything is
                // changed.
                if (adminUsersList.Count > 1) throw new TooManyAdminException("More than one admin user exists.");

                // The password is trimmed first, so " abc " and "abc" produce the same stored
                // value.
                var encryptResult = ValneviaEncrypter.Encrypt(password.Trim(), EncryptKey);
                
                var adminUser = adminUsersList.FirstOrDefault();

                if (adminUser == null)
                {
                    // When no admin exists yet one is created under the fixed name; CreationDate
                    // is UTC while LastLoginDate uses local time, as in the other methods here.
                    adminUser = new User()
                    {
                        Username = "MIRSPIRO",
                        Password = encryptResult,
                        IsSuperUser = true,
                        UserType = UserType.Admin,
                        CreationDate = DateTime.UtcNow,
                        LastLoginDate = DateTime.Now,
                        Pid = GetCurrentPid(),
                        PasswordHint = passwordHint
                    };
                    dbContext.Users.Add(adminUser);
                }
                else
                {
                    adminUser.Password = encryptResult;
                    adminUser.PasswordHint = passwordHint;
                    adminUser.LastLoginDate = DateTime.Now;
                    adminUser.Pid = GetCurrentPid();
                    dbContext.Users.Update(adminUser);
                }

                bool savingResult = await dbContext.SaveChangesAsync() > 0;

                // Id is read after the save, so a newly added admin carries the key assigned
                // during SaveChangesAsync.
                return savingResult ? adminUser.Id : 0;
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }

        /// <summary>
        /// Returns a result code paired with the user Id; the Id is 0 on every outcome except
        /// AccessGranted.
        /// </summary>
        public async Task<(NetUserLoginResult, int)> UserLoginAsync(string userName, string password)
        {
            var dbContext = DrataRaDependencyInjector.Instance.Resolve<DrataRaMySqlDbContext>();
            try
            {
                var user = await dbContext.Users.FirstOrDefaultAsync(u => u.Username == userName && !u.Deleted);

                if (user == null) return (NetUserLoginResult.UserNotFoundAccessDenied, 0);

                // Both sides are compared in encrypted form: the typed password is trimmed and
                // encrypted, the stored value is only trimmed.
                if (user.Password.Trim() != ValneviaEncrypter.Encrypt(password.Trim(), EncryptKey))
                    return (NetUserLoginResult.PasswordMismatch, 0);

                // A successful match stamps the login time and the current Pid before saving.
                user.LastLoginDate = DateTime.Now;
                user.Pid = GetCurrentPid();

                dbContext.Users.Update(user);
                int savingResult = await dbContext.SaveChangesAsync();

                // Exactly one affected row means success; any other count denies access even
                // though the password matched.
                return savingResult == 1 ? (NetUserLoginResult.AccessGranted, user.Id) : (NetUserLoginResult.DbSavingErrorAccessDenied, 0);
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }

        /// <summary>
        /// With checkPassword false the old password is not verified, so the new password and hint
        /// are written for any active user with that name.
        /// </summary>
        public async Task<NetUserChangePasswordResult> ChangeUserPasswordAsync(string userName, string oldPassword,
            string newPassword, string newPasswordHint, bool checkPassword = true)
        {
            var dbContext = DrataRaDependencyInjector.Instance.Resolve<DrataRaMySqlDbContext>();

            try
            {
                var user = await dbContext.Users.FirstOrDefaultAsync(u => u.Username == userName && !u.Deleted);

                if (user == null) return NetUserChangePasswordResult.UserNotFound;

                if (checkPassword)
                {
                    // A blank old password is treated as a mismatch rather than being encrypted
                    // and compared.
                    if (string.IsNullOrWhiteSpace(oldPassword)) return NetUserChangePasswordResult.PasswordMismatch;

                    if (user.Password.Trim() != ValneviaEncrypter.Encrypt(oldPassword.Trim(), EncryptKey))
                        return NetUserChangePasswordResult.PasswordMismatch;
                }

                // The new password is trimmed before encryption, matching how UserLoginAsync
                // prepares the typed password.
                string encryptedNewPassword = ValneviaEncrypter.Encrypt(newPassword.Trim(), EncryptKey);
                user.Password = encryptedNewPassword;
                user.PasswordHint = newPasswordHint;

                dbContext.Users.Update(user);
                int savingResult = await dbContext.SaveChangesAsync();

                return savingResult == 1 ? NetUserChangePasswordResult.Ok : NetUserChangePasswordResult.DbSavingError;
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }

        /// <summary>
        /// The name lookup includes deleted rows, so a deleted name is either revived
        /// (resumeIfDeleted true) or reported as AlreadyExistingUserButDeleted instead of gaining a
        /// second row.
        /// </summary>
        public async Task<AddNewUserResult> AddNewUserAsync(string userName, string password, 
            string passwordHint, bool resumeIfDeleted = false)
        {
            var dbContext = DrataRaDependencyInjector.Instance.Resolve<DrataRaMySqlDbContext>();
            try
            {
                var user = await dbContext.Users.FirstOrDefaultAsync(u => u.Username == userName);

                // Encrypted once up front because both the resume path and the new-user path store
                // it.
                string encryptedPassword = ValneviaEncrypter.Encrypt(password.Trim(), EncryptKey);

                if (user != null)
                {
                    if (user.Deleted)
                    {
                        if (resumeIfDeleted)
                        {
                            //Resume user
                            user.Deleted = false;
                            // A resumed user is reset to UserType.User with the new password and
                            // hint; IsSuperUser is left as it was.
                            user.UserType = UserType.User;
                            user.Password = encryptedPassword;
                            user.PasswordHint = passwordHint;
                            dbContext.Users.Update(user);
                            int saveChangesResult = await dbContext.SaveChangesAsync();
                            // A save count other than one reports AlreadyExistingButFailedSaving.
                            return saveChangesResult == 1 ? AddNewUserResult.Ok : AddNewUserResult.AlreadyExistingButFailedSaving;
                        }
                        
                        return AddNewUserResult.AlreadyExistingUserButDeleted;
                    }
                    
                    return AddNewUserResult.AlreadyExistingUser;
                }

                // New users get no Pid or LastLoginDate here; the login path sets those.
                user = new User()
                {
                    Username = userName,
                    Password = encryptedPassword,
                    PasswordHint = passwordHint,
                    CreationDate = DateTime.UtcNow,
                    UserType = UserType.User,
                    IsSuperUser = false
                };
                dbContext.Users.Add(user);
                var savingResult = await dbContext.SaveChangesAsync();
                // A failed insert reports the same AlreadyExistingButFailedSaving code as a failed
                // resume.
                return savingResult == 1 ? AddNewUserResult.Ok : AddNewUserResult.AlreadyExistingButFailedSaving;
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }

        /// <summary>
        /// Soft delete: the lookup includes deleted rows, so deleting the same name twice returns
        /// UserAlreadyDeleted on the second call.
        /// </summary>
        public async Task<DeleteUserResult> DeleteUserAsync(string userName)
        {
            var dbContext = DrataRaDependencyInjector.Instance.Resolve<DrataRaMySqlDbContext>();
            try
            {
                var user = await dbContext.Users.FirstOrDefaultAsync(u => u.Username == userName);

                if (user == null) return DeleteUserResult.UserNotFound;

                if (user.Deleted) return DeleteUserResult.UserAlreadyDeleted;

                user.Deleted = true;
                dbContext.Users.Update(user);
                int savingResult = await dbContext.SaveChangesAsync();
                
                return savingResult == 1 ? DeleteUserResult.Ok : DeleteUserResult.DbSavingError;
            }
            finally
            {
                if (dbContext != null)
                    await dbContext.DisposeAsync();
            }
        }

        /// <summary>
        /// The same fixed name that SaveSuperAdminPasswordAsync matches and creates.
        /// </summary>
        public string GetSuperAdminUserName()
        {
            return "MIRSPIRO";
        }

        /// <summary>
        /// Reads the encrypted setting, decrypts it, and deserializes the JSON list; with no stored
        /// value it returns an empty list, and it completes synchronously wrapped in a finished
        /// Task.
        /// </summary>
        public Task<List<PcUsedDto>> GetPcUsedListAsync()
        {
            string pcUsedEncrypted = GlobalSettingService.Instance.GetStringSetting(SettingKey.NetPcUsedList, false);
            List<PcUsedDto> pcUsedList = new List<PcUsedDto>();
            if (!string.IsNullOrEmpty(pcUsedEncrypted))
            {
                var pcUsedDecrypted = ValneviaEncrypter.Decrypt(pcUsedEncrypted, EncryptKey);
                // Only deserialization is guarded: a JSON failure is reported and rethrown as
                // NetCorruptedSettingsException, while a Decrypt failure above propagates
                // unchanged.
                try
                {
                    pcUsedList = JsonSerializer.Deserialize<List<PcUsedDto>>(pcUsedDecrypted);
                }
                catch (Exception ex)
                {
                    ValneviaExceptionHandler.ManageException(ex, true, true);
                    throw new NetCorruptedSettingsException("Corrupted settings exception");
                }
            }

            // Stored JSON "null" deserializes to null, so it is replaced with an empty list.
            pcUsedList = pcUsedList ?? new List<PcUsedDto>();
            return Task.FromResult(pcUsedList); 
        }

        /// <summary>
        /// Flags every entry whose PcName equals pcName with an ordinal, case-sensitive comparison;
        /// an unknown name adds no entry, and the list is written back either way.
        /// </summary>
        public async Task PutPcInBlackListAsync(string pcName)
        {
            var pcUsedList = await GetPcUsedListAsync();

            foreach (var pcUsed in pcUsedList)
            {
                if (pcName.Equals(pcUsed.PcName))
                {
                    pcUsed.IsInBlackList = true;
                }
            }

            // The whole list is serialized, encrypted with the same key GetPcUsedListAsync
            // decrypts with, and stored back into the same setting.
            var newPcListSerialized = JsonSerializer.Serialize(pcUsedList);
            var newPcListEncrypted = ValneviaEncrypter.Encrypt(newPcListSerialized, EncryptKey);
            GlobalSettingService.Instance.UpdateGlobalSettingAsync(SettingKey.NetPcUsedList, true, newPcListEncrypted);
        }

        /// <summary>
        /// Reads the Pid from the first startup setting using a StartupDbContext created directly
        /// rather than through the injector, and caches it in _pid.
        /// </summary>
        private string GetCurrentPid()
        {
            if (string.IsNullOrEmpty(_pid))
            {
                using (var startupDbContext = new StartupDbContext())
                {
                    StartupSetting startupSetting = startupDbContext.StartupSettings.FirstOrDefault();
                    // A missing setting or null Pid yields an empty string, which UserLoginAsync
                    // and SaveSuperAdminPasswordAsync then store on the user.
                    _pid = startupSetting?.Pid ?? string.Empty;
                }
            }

            return _pid;
        }

    }
}
