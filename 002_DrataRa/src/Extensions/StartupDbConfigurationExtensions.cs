/*
 * Decides at startup whether the program runs against a network database or in local mode, and
 * publishes that choice through StartupConfigurationService; the service collection itself is
 * returned unchanged. Exchange command-line switches short-circuit everything with a local
 * configuration. Without a configuration from the service, the settings come from the
 * StartupDbContext table, which gets a local default row on first run. With one, its values are
 * forced to network mode, copied into that table, and the file is deleted after a successful save.
 * Network mode then survives only if the local database has migrations and the platinum, expiry
 * and program id checks all pass.
 */
using SyviVia.Enums;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using DrataRa.Helper;
using DrataRa.Models.Startup;
using DrataRa.Services;
using DrataRa.Services.Startup;
using PelnoRia.DbContexts;
using PelnoRia.Models;

namespace DrataRa.Extensions
{
    public static class StartupDbConfigurationExtensions
    {
        public static IServiceCollection SelectDbProviderServices(this IServiceCollection serviceCollection)
        {
            // Import or export runs skip all database work and leave a local configuration already
            // published.
            if (IsExchangeVersion())
            {
                return serviceCollection;
            }

            var configuration = StartupConfigurationService.Get(true);
            using var dbContext = new StartupDbContext();

            if (configuration == null)//Default Behavior (LITE)
            {
                // Pending migrations are applied before the settings table is queried, so a fresh
                // install has the table to read.
                if (dbContext.Database.GetPendingMigrations().Any())
                {
                    dbContext.Database.Migrate();
                }

                var setting = dbContext.StartupSettings.FirstOrDefault();

                // First run: a local row is stored so later starts take the else branch with an
                // existing row.
                if (setting == null)
                {
                    setting = new StartupSetting { IsNetVersion = false };
                    dbContext.StartupSettings.Add(setting);
                    dbContext.SaveChanges();
                    configuration = new StartupConfiguration { IsNetVersion = false };
                }
                else
                {
                    // The stored row is copied into a new configuration, so network connection
                    // details saved by an earlier run are reused.
                    configuration = new StartupConfiguration
                    {
                        IsNetVersion = setting.IsNetVersion,
                        Host = setting.Host,
                        DataBaseName = setting.DataBaseName,
                        UserName = setting.UserName,
                        Password = setting.Password,
                        Port = setting.Port
                    };
                }

                StartupConfigurationService.SetStartupConfiguration(configuration);
            }
            else
            {
                // Any configuration returned by the service is treated as a network setup, and it
                // is published before the startup database is migrated.
                configuration.IsNetVersion = true;
                StartupConfigurationService.SetStartupConfiguration(configuration);
                dbContext.Database.Migrate();

                // Reuses the first stored row or starts a new one, and then overwrites every
                // connection field with the configuration's values.
                var setting = dbContext.StartupSettings?.FirstOrDefault() ?? new StartupSetting();
                setting.IsNetVersion = configuration.IsNetVersion;
                setting.Host = configuration.Host;
                setting.DataBaseName = configuration.DataBaseName;
                setting.UserName = configuration.UserName;
                setting.Password = configuration.Password;
                setting.Port = configuration.Port;
                //generate ProgramId only if it's empty
                if (string.IsNullOrWhiteSpace(setting.Pid))
                {
                    // An existing Pid is kept, so the program id is generated once and then
                    // persisted across starts.
                    setting.Pid = ProgramIDutility.GenerateProgramID(ProgramIDutility.ProgramID_Type.Activation);
                }

                dbContext.Update(setting);
                //if update success then deleted startup configuration file
                if (dbContext.SaveChanges() == 1)
                {
                    // The file is deleted only when exactly one row was written; otherwise it
                    // stays and is read again at the next start.
                    StartupConfigurationService.DeleteFile();
                }
            }

            // the licence settings are read from the local database, which a PC set up directly as a network station lacks
            using var localDbContext = new PelnoRiaDbContext();
            // The && chain stops at the first false, so the licence settings are read only for a
            // network configuration whose local database already has applied migrations. Any
            // failing check sets the configuration back to local.
            if (configuration.IsNetVersion && localDbContext.Database.GetAppliedMigrations().Any() && IsPlatinumVersion(dbContext) && IsNotExpiredVersion(dbContext) && IsValidProgramId(dbContext))
            {
                VersionUtility.SetAsNetVersion();
            }
            else
            {
                configuration.IsNetVersion = false;
            }

            return serviceCollection;
        }

        private static bool IsExchangeVersion()
        {
            var args = Environment.GetCommandLineArgs();

            // Environment.GetCommandLineArgs puts the executable in args[0], so only the first
            // real argument is compared, case-insensitively through ToUpper, against four
            // switches.
            if (args.Length > 1 && (args[1].ToUpper() == "/X" || args[1].ToUpper() == "/RFI" || args[1].ToUpper() == "/V" || args[1].ToUpper() == "/GDT"))
            {
                StartupConfigurationService.SetStartupConfiguration(new StartupConfiguration
                {
                    //Temporary changes to be able to import data, must be reset after importation is done
                    IsNetVersion = false,
                });
                return true;
            }
            return false;
        }

        private static bool IsPlatinumVersion(StartupDbContext dbContext)
        {
            var versionSetting = dbContext.GlobalSettings.FirstOrDefault(s => s.SettingKey == SettingKey.ValneviaSpiroVersionAndFeatures);
            if (versionSetting == null)
            {
                return false;
            }
            // Only the text before the first semicolon counts, and anything other than exactly
            // "gold" (case-sensitive) passes. For example, "plat;x" gives "plat" and returns true.
            var versionSettingValue = versionSetting.Value.Split(';')[0];
            return !versionSettingValue.Equals("gold");
        }

        private static bool IsNotExpiredVersion(StartupDbContext dbContext)
        {
            var expiryDateSetting = dbContext.GlobalSettings.FirstOrDefault(s => s.SettingKey == SettingKey.PlatinumExpirationDate);
            if (expiryDateSetting == null)
            {
                return false;
            }
            // Convert.ToDateTime parses with the current culture. Only the dates are compared, so
            // the expiry day itself still counts as valid.
            var expiryDate = Convert.ToDateTime(expiryDateSetting.Value);
            return expiryDate.Date >= DateTime.Now.Date;
        }

        private static bool IsValidProgramId(StartupDbContext dbContext)
        {
            var programIdSetting = dbContext.GlobalSettings.FirstOrDefault(s => s.SettingKey == SettingKey.Program_Id_For_Activation);
            if (programIdSetting == null)
            {
                return false;
            }
            // A missing setting fails. Otherwise the stored id must pass ProgramIDutility's check
            // against the current CPU.
            return ProgramIDutility.IsProgramIdGeneratedFromCurrentCpu(programIdSetting.Value);
        }
    }
}
