/*
 * Registers the application's view models, views, units of work, services and database contexts
 * with the dependency-injection container, and runs a startup sequence that prepares the local
 * database and chooses the runtime configuration. For a SQLite context, ManageMigrations runs
 * migrations and seeding on a background task and signals completion through MigrationUtility.
 * SetConfigurationFromAppArgs blocks on that signal before it reads the database. It then scans
 * command-line arguments for a URL or switch that selects an interoperability unit of work, falls
 * back to the interoperability connection stored in global settings, and on every path registers
 * one IAppConfiguration. The oximetry upgrade turns per-point phase, artifact and oxygen markers
 * on stored trials into interval records and clears those markers, and a global setting guards it
 * so it runs once.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Win32;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Services;
using SyviVia.UnitsOfWork.DataTypes;
using BradeRio;
using BradeRio.Utilities;
using SeltaVel;
using ZalvaZa.Enums;
using GaltaTia.Enums;
using ValneviaUtilities;
using DrataRa.Helper;
using DrataRa.Helper.Dialog;
using DrataRa.Helper.Services;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Result;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces;
using DrataRa.Interfaces.Models;
using DrataRa.Interfaces.Services;
using DrataRa.Interfaces.Services.Net;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.UnitsOfWork.Net;
using DrataRa.Interfaces.Views;
using DrataRa.Models;
using DrataRa.Models.Startup;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Activation;
using DrataRa.Services.ArtiQ01;
using DrataRa.Services.ArtiQ01.Interfaces;
using DrataRa.Services.Customization;
using DrataRa.Services.DataServices;
using DrataRa.Services.DbAppContextFactory;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.DDS.Utilities;
using DrataRa.Services.HL7;
using DrataRa.Services.ValneviaSpiroNet;
using DrataRa.Services.Omnidoc;
using DrataRa.Services.Omnidoc.Interfaces;
using DrataRa.Services.Oximetry;
using DrataRa.Services.Oximetry.Interfaces;
using DrataRa.Services.Proxy;
using DrataRa.Services.RFIDTurbine;
using DrataRa.Services.SecondOpinion;
using DrataRa.Services.Startup;
using DrataRa.Services.Dortario.Utilities;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Services.UnitsOfWork.Net;
using DrataRa.Services.UnitsOfWork.SinglePatient;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Calibration;
using DrataRa.ViewModels.Calibration2;
using DrataRa.ViewModels.Calibrations;
using DrataRa.ViewModels.Device;
using DrataRa.ViewModels.Import;
using DrataRa.ViewModels.Interoperability;
using DrataRa.ViewModels.OximetryExam;
using DrataRa.ViewModels.OximetryExam.Results;
using DrataRa.ViewModels.PatientList;
using DrataRa.Views;
using DrataRa.Views.Calibration2;
using DrataRaMySql.DbContexts;
using PelnoRia.BackupRestoreUtils;
using PelnoRia.DbContexts;
using SymeTro.Utility;
using CalibrationUnitOfWork = DrataRa.Services.UnitsOfWork.CalibrationUnitOfWork;
using DeviceInfoUnitOfWork = DrataRa.Services.UnitsOfWork.DeviceInfoUnitOfWork;
using GlobalSettingUnitOfWork = DrataRa.Services.UnitsOfWork.GlobalSettingUnitOfWork;
using GroupUnitOfWork = DrataRa.Services.UnitsOfWork.GroupUnitOfWork;
using ICalibrationUnitOfWork = DrataRa.Interfaces.UnitsOfWork.ICalibrationUnitOfWork;
using IDeviceInfoUnitOfWork = DrataRa.Services.UnitsOfWork.IDeviceInfoUnitOfWork;
using IGlobalSettingUnitOfWork = DrataRa.Services.UnitsOfWork.IGlobalSettingUnitOfWork;
using IGroupUnitOfWork = DrataRa.Interfaces.UnitsOfWork.IGroupUnitOfWork;
using IPatientUnitOfWork = DrataRa.Interfaces.UnitsOfWork.IPatientUnitOfWork;
using IPostStepUnitOfWork = DrataRa.Services.UnitsOfWork.IPostStepUnitOfWork;
using IRiskFactorsUnitOfWork = DrataRa.Interfaces.UnitsOfWork.IRiskFactorsUnitOfWork;
using ISessionUnitOfWork = DrataRa.Interfaces.UnitsOfWork.ISessionUnitOfWork;
using ISymptomUnitOfWork = DrataRa.Interfaces.UnitsOfWork.ISymptomUnitOfWork;
using IUserUnitOfWork = DrataRa.Services.UnitsOfWork.IUserUnitOfWork;
using PatientUnitOfWork = DrataRa.Services.UnitsOfWork.PatientUnitOfWork;
using PostStepUnitOfWork = DrataRa.Services.UnitsOfWork.PostStepUnitOfWork;
using RiskFactorsUnitOfWork = DrataRa.Services.UnitsOfWork.RiskFactorsUnitOfWork;
using SessionUnitOfWork = DrataRa.Services.UnitsOfWork.SessionUnitOfWork;
using SymptomUnitOfWork = DrataRa.Services.UnitsOfWork.SymptomUnitOfWork;
using UserUnitOfWork = DrataRa.Services.UnitsOfWork.UserUnitOfWork;

namespace DrataRa.Extensions
{
    /// <summary>
    /// Holds no instance state; its only fields are two constants. The public methods return the
    /// collection or host they were given, so calls can be chained in the startup builder.
    /// </summary>
    public static class StartupExtensions
    {
        /// <summary>
        /// Value stored in the WebApi_Config global setting when SeedSettingKeysIfNotExist creates
        /// it; an existing setting is never overwritten.
        /// </summary>
        private const string WebApiConfigCode = "WEB_API_CONFIG_CODE_PLACEHOLDER";
        /// <summary>
        /// Username given to the super user that SeedSuperUserIfNotExists creates when no super
        /// user exists.
        /// </summary>
        private const string ValneviaSpiroUserName = "MIRSPIRO";

        public static IServiceCollection AddDbContextFactory(this IServiceCollection services)
        {
            // One factory instance serves the whole provider. AddValneviaDbContexts and
            // SetConfigurationFromAppArgs get their contexts through it, so it must be registered
            // before either resolves anything.
            services.AddSingleton<IAppContextFactory, AppContextFactory>();
            return services;
        }

        public static IServiceCollection AddValneviaRepositories(this IServiceCollection services)
        {
            // Registered as a singleton, so within one built provider all consumers share one
            // repository instance.
            services.AddSingleton<ILogEntryRepository, LogEntryRepository>();
            return services;
        }

        public static IServiceCollection AddMainViewModels(this IServiceCollection services)
        {
            // These singletons keep their state for the lifetime of the provider. The main window,
            // menu, notification centre, archive and list screens are reused on every resolution,
            // so the data they hold survives navigation.
            services.AddSingleton<MainWindow>();
            services.AddSingleton<MainMenuViewModel>();
            services.AddSingleton<MainUserControlViewModel>();
            services.AddSingleton<ValneviaMainContextMenuViewModel>();
            services.AddSingleton<NotificationCenterViewModel>();
            services.AddSingleton<ArchiveViewModel>();

            services.AddSingleton<PatientListManagerViewModel>();

            services.AddSingleton<TestListViewModel>();
            services.AddSingleton<SelectedPatientFromTestListViewModel>();

            // Transient registrations from here on give a fresh instance on every resolution.
            // Upsert forms, calibration steps, popups and print customizers therefore start empty
            // each time they are opened.
            services.AddTransient<NewPatientUpsertViewModel>();
            services.AddTransient<EditPatientUpsertViewModel>();
            
            services.AddTransient<WorklistMainViewModel>();
            services.AddTransient<DeviceViewModel>();
            services.AddTransient<FirmwarePasswordUpdateViewModel>();

            services.AddTransient<Calibration2MainViewModel>();
            services.AddTransient<Calibration2RealTimeViewModel>();
            services.AddTransient<Calibration2ResultViewModel>();
            services.AddTransient<CalibrationCheck2ResultViewModel>();
            services.AddTransient<CalibrationListViewModel>();
            services.AddTransient<CalibrationMainViewModel>();
            services.AddTransient<CalibrationRealTimeViewModel>();
            services.AddTransient<CalibrationResultViewModel>();
            services.AddTransient<CalibrationCorrectionViewModel>();
            services.AddTransient<CalibrationTechnicianViewModel>();
            services.AddTransient<CalibrationEnvironmentConditionsViewModel>();
            services.AddTransient<SpirometryViewModel>();

            services.AddTransient<AcceptabilityPopupViewModel>();
            services.AddTransient<SecondOpinionPatientConsentViewModel>();
            services.AddTransient<SecondOpinionPopupViewModel>();
            services.AddTransient<SecondOpinionExpiringViewModel>();

            services.AddTransient<SecondOpinionInfoViewModel>();
            services.AddTransient<FVCHistoryViewModel>();

            services.AddTransient<ImportValneviaSpiro1xDatabaseQuestionViewModel>();

            services.AddTransient<OxiResultsViewModel>();
            services.AddTransient<OximetryViewModel>();

            services.AddTransient<ImportDatabaseChoiceViewModel>();
            services.AddTransient<ValneviaSpiroImportViewModel>();

            services.AddTransient<RecoveryPatientsViewModel>();
            services.AddTransient<SinglePatientListViewModel>();

            services.AddTransient<PatientListViewModel>();

            services.AddTransient<PrintFvcBronchoChallengeCustomizerViewModel>();
            services.AddTransient<PrintFvcAtsStandardCustomizerViewModel>();
            services.AddTransient<PrintFvcNioshOshaStaggeredCustomizerViewModel>();
            services.AddTransient<PrintFvcWinSpiroProClassicCustomizerViewModel>();
            services.AddTransient<PrintSaFvcWinSpiroProClassicCustomizerViewModel>();
            services.AddTransient<PrintVcStandardCustomizerViewModel>();
            services.AddTransient<PrintOxiGenericCustomizerViewModel>();
            services.AddTransient<PrintOxiSleepCustomizerViewModel>();
            services.AddTransient<PrintOxi6MWTSleepCustomizerViewModel>();
            services.AddTransient<PrintOxiHolterCustomizerViewModel>();
            services.AddTransient<PrintFvcSvcCustomizerViewModel>();
            services.AddTransient<PrintMvvStandardCustomizerViewModel>();
            services.AddTransient<PrintFvcCronologyStandardCustomizerViewModel>();
            
            services.AddTransient<InstallDriversQuestionViewModel>();
            
            services.AddTransient<CustomInteroperabilityViewModel>();
            services.AddTransient<EHRConnectionViewModel>();
            services.AddTransient<DDSConnectionViewModel>();
            services.AddTransient<DortarioConnectionViewModel>();
            
            services.AddTransient<PlatinumEnablingViewModel>();

            services.AddTransient<OmnidocConsentViewModel>();
            services.AddTransient<ArtiQDisclaimerViewModel>();
            services.AddTransient<ArtiQConsentViewModel>();
            return services;
        }

        public static IServiceCollection AddMainUserControls(this IServiceCollection services)
        {
            // The work list control is a singleton and is reused; the other controls are created
            // anew on each resolution.
            services.AddSingleton<WorkListMainUserControl>();
            
            services.AddTransient<DeviceUserControl>();
            services.AddTransient<SettingsUserControl>();
            services.AddTransient<FVCHistoryUserControl>();
            
            services.AddTransient<Calibration2MainUserControl>();

            // Built by a factory rather than by constructor injection, so the inner
            // OxiResultsUserControl is created with new here and not taken from the container.
            services.AddTransient<OximetryUserControl>(_ => new OximetryUserControl(new OxiResultsUserControl()));
            
            return services;
        }

        public static IServiceCollection AddValneviaUnitOfWorks(this IServiceCollection services)
        {
            // Every unit of work here is transient, so no instance is shared between two consumers
            // or two resolutions.
            services.AddTransient<IUserUnitOfWork, UserUnitOfWork>();
            services.AddTransient<IArchiveUnitOfWork, ArchiveUnitOfWork>();
            services.AddTransient<IUnitOfWork, EntityFrameworkUnitOfWork>();
            // The concrete PatientUnitOfWork can be resolved directly as well as through
            // IPatientUnitOfWork below. These are two separate registrations, and each yields its
            // own instance.
            services.AddTransient<PatientUnitOfWork>();
            services.AddTransient<IPatientDetailsUnitOfWork, PatientDetailsUnitOfWork>();
            services.AddTransient<IPatientListUnitOfWork, PatientListUnitOfWork>();
            services.AddTransient<ISpirometryUnitOfWork, SpirometryUnitOfWork>();
            services.AddTransient<ISpirometryResultDetailUnitOfWork, SpirometryResultDetailUnitOfWork>();
            services.AddTransient<IUserConfigurationUnitOfWork, UserConfigurationUnitOfWork>();
            services.AddTransient<IPatientUnitOfWork, PatientUnitOfWork>();
            services.AddTransient<IGroupUnitOfWork, GroupUnitOfWork>();
            services.AddTransient<IRiskFactorsUnitOfWork, RiskFactorsUnitOfWork>();
            services.AddTransient<ISymptomUnitOfWork, SymptomUnitOfWork>();
            services.AddTransient<ISessionUnitOfWork, SessionUnitOfWork>();
            services.AddTransient<ISignatureUnitOfWork, SignatureUnitOfWork>();
            services.AddTransient<IOximetryUnitOfWork, OximetryUnitOfWork>();
            services.AddTransient<ICheckSettingsUnitOfWork, CheckSettingsUnitOfWork>();
            services.AddTransient<IInteroperabilityUnitOfWork, InteroperabilityUnitOfWork>();
            services.AddTransient<ICalibrationUnitOfWork, CalibrationUnitOfWork>();
            services.AddTransient<ITestListUnitOfWork, TestListUnitOfWork>();
            services.AddTransient<IRecoveryPatientsUnitOfWork, RecoveryPatientsUnitOfWork>();
            services.AddTransient<INotificationCenterUnitOfWork, NotificationCenterUnitOfWork>();
            services.AddTransient<ISecondOpinionUnitOfWork, SecondOpinionUnitOfWork>();
            services.AddTransient<IArtiQ01UnitOfWork, ArtiQ01UnitOfWork>();
            services.AddTransient<IDeviceInfoUnitOfWork, DeviceInfoUnitOfWork>();
            services.AddTransient<IGlobalSettingUnitOfWork, GlobalSettingUnitOfWork>();
            services.AddTransient<IPostStepUnitOfWork, PostStepUnitOfWork>();
            services.AddTransient<IBcAgentUnitOfWork, BcAgentUnitOfWork>();
            services.AddTransient<IMeasureUnitUnitOfWork, MeasureUnitUnitOfWork>();
            services.AddTransient<IWorkListUnitOfWork, WorkListUnitOfWork>();
            // Registered by concrete type only, so consumers must request these classes themselves
            // rather than an interface.
            services.AddTransient<ExportUnitOfWork>();
            services.AddTransient<ExecuteExportUnitOfWork>();
            services.AddTransient<INetLoginUserUnitOfWork, NetLoginUserUnitOfWork>();
            return services;
        }

        public static IServiceCollection AddValneviaViews(this IServiceCollection services)
        {
            // Result and test controls are transient, so each screen gets its own control tree.
            services.AddTransient<FvcResultsUserControl>();
            services.AddTransient<SvcResultsUserControl>();
            services.AddTransient<MvvResultsUserControl>();
            
            services.AddTransient<SpirometryUserControl>();
            
            services.AddTransient<OxiResultsUserControl>();
            services.AddTransient<OximetryUserControl>();
            return services;
        }

        public static IServiceCollection AddValneviaServices(this IServiceCollection services)
        {
            // Hands out the existing Instance object instead of letting the container construct
            // one.
            services.AddSingleton<IValneviaMessageBox>(_ => ValneviaMessageBox.Instance);
            services.AddSingleton<IPopupService, PopupService>();
            services.AddSingleton<ISettingService, SettingServiceImpl>();
            services.AddSingleton<DrataRaWebApiService>();
            // Forwards the interface to the concrete singleton above, so IDesertWebApiService and
            // DrataRaWebApiService resolve to one shared object instead of two.
            services.AddSingleton<IDesertWebApiService>(provider => provider.GetRequiredService<DrataRaWebApiService>());
            services.AddSingleton<IHL7WebApiService, HL7WebApiService>();
            services.AddSingleton<IHL7FileService, HL7FileService>();
            services.AddSingleton<IHL7PatientParser, HL7PatientParser>();
            services.AddSingleton<IStandardHl7Parser, StandardHl7Parser>();
            services.AddSingleton<DrataRa.Services.HL7.IHL7WebSocketService, HL7WebSocketService>();
            services.AddSingleton<IDDSService, DDSService>();
            services.AddSingleton<IDortarioService, DortarioService>();
            // Helpers, navigation services and the proxy are transient and are created per
            // resolution. The HL7, DDS, Dortario, licensing and second-opinion services above are
            // singletons shared across the provider.
            services.AddTransient<RFIDTurbineService>();
            services.AddTransient<SpirometryTableHelper>();
            services.AddTransient<SpirometryTableHelper>();
            services.AddTransient<GlobalSettingService>();
            services.AddSingleton<UserService>();
            services.AddSingleton<IOutcomeService, OutcomeService>();
            services.AddSingleton<IFileDialogService, WpfFileDialogService>();
            services.AddSingleton<IOutcomeService, OutcomeService>();
            services.AddSingleton<IAvailableLicensesService, AvailableLicensesService>();
            services.AddSingleton<ISecondOpinionService, SecondOpinionService>();
            services.AddSingleton<IArtiQ01Service, ArtiQ01Service>();
            services.AddSingleton<IOmnidocService, OmnidocService>();
            // Registers the existing CustomizationService.Instance object as a singleton of its
            // own type.
            services.AddSingleton(CustomizationService.Instance);
            services.AddSingleton<ProgramActivationService>();

            services.AddTransient<SpirometryTestNavigationService>();
            services.AddTransient<OximetryTestNavigationService>();

            services.AddTransient<ProxyService>();
            
            services.AddTransient<IMySqlManagementService, MySqlManagementService>();

            services.AddTransient<IOmnidocService, OmnidocService>();

            services.AddTransient<IOxiPhasesService, OxiPhasesService>();

            // Adds IHttpClientFactory and its supporting services from Microsoft.Extensions.Http.
            services.AddHttpClient();

            // Gives the static injector the collection. The built provider is handed over later by
            // SetDrataRaDependencyInjector, which can only run once the host exists.
            DrataRaDependencyInjector.Instance.SetServiceCollection(services);
            return services;
        }

        public static IHost SetDrataRaDependencyInjector(this IHost host)
        {
            // Second half of the static injector setup: it stores the host's root provider, so
            // code that goes through DrataRaDependencyInjector can resolve services only after
            // this call.
            DrataRaDependencyInjector.Instance.SetServiceProvider(host.Services);
            return host;
        }

        public static IServiceCollection AddValneviaDbContexts(this IServiceCollection services)
        {
            // Each resolution calls GetAppContext again. The registered service type is the static
            // type that GetAppContext returns.
            services.AddTransient(sp => sp.GetRequiredService<IAppContextFactory>().GetAppContext());
            // The as casts give null when the factory's context is of another type, so consumers
            // of the PelnoRia or MySQL context type can receive null.
            services.AddTransient(sp => sp.GetRequiredService<IAppContextFactory>().GetAppContext() as PelnoRiaDbContext);
            services.AddTransient(sp => sp.GetRequiredService<IAppContextFactory>().GetAppContext() as DrataRaMySqlDbContext);
            return services;
        }

        public static IServiceCollection ManageMigrations(this IServiceCollection services)
        {
            // Builds a separate provider from the registrations made so far. The context resolved
            // here is distinct from the contexts the host creates later, and the background task
            // keeps using it after this method returns.
            var serviceProvider = services.BuildServiceProvider();

            var dbContext = serviceProvider.GetService<ValneviaDbContext>();
            // A null context or a non-SQLite provider takes the else branch, so migrations,
            // seeding and upgrades run only for the local SQLite database.
            if (dbContext?.Database.IsSqlite() == true)
            {
                // Not awaited, so startup continues while migrations run.
                // SetConfigurationFromAppArgs later blocks in WaitForMigrationCompletion until
                // this task sets the flag at its end.
                Task.Run(async () =>
                {
                    // Cleared before any database work, so a waiting caller cannot proceed while
                    // migrations are still running.
                    MigrationUtility.SetMigrationCompletion(false);

                    var pendingMigrations = await CheckForPendingMigration(dbContext);
                    // The super user and the web API setting are seeded only when migrations were
                    // pending, which includes a brand-new database. The super user's id is needed
                    // to attribute the seeded setting.
                    if (pendingMigrations)
                    {
                        var superUserId = await SeedSuperUserIfNotExists(dbContext);
                        await SeedSettingKeysIfNotExist(dbContext, superUserId);
                    }

                    // Provider seeding and the oximetry upgrade run on every SQLite start. Both
                    // skip work already done: providers already stored, or the OximetryTestUpdated
                    // setting already set.
                    await SeedInteroperabilityProviders(dbContext);

                    await UpgradeTableValues(dbContext);

                    // Completion is signalled only after all seeding and upgrades have finished.
                    MigrationUtility.SetMigrationCompletion(true);
                });
            }
            else
            {
                // There is nothing to migrate here, so waiters are released at once. The
                // connection string check records whether the MySQL connection string is valid,
                // for use by later startup code.
                MigrationUtility.SetMigrationCompletion(true);
                
                StartupConfigurationService.IsConnectionDbFailed = !StartupConfigurationService.IsMySqlConnectionStringValid();
            }

            return services;
        }


        /// <summary>
        /// Runs the data upgrades applied after migrations, which consist of the oximetry trial
        /// conversion.
        /// </summary>
        private static async Task UpgradeTableValues(ValneviaDbContext dbContext)
        {
            await UpgradeOximetryTestToNewVersion(dbContext);
        }
        
        /// <summary>
        /// With force false, it returns immediately when the OximetryTestUpdated setting is "1", so
        /// the conversion normally runs once per database. With force true that check is skipped,
        /// and every trial that still carries per-point markers is converted.
        /// </summary>
        public static async Task UpgradeOximetryTestToNewVersion(ValneviaDbContext dbContext, bool force = false)
        {
            if (!force)
            {
                var setting = await dbContext.GlobalSettings.FirstOrDefaultAsync(s => s.SettingKey == SettingKey.OximetryTestUpdated);
                if(setting?.Value == "1")
                    return;
            }
            
            // Loads non-deleted trials whose session is also not deleted, then filters in memory
            // after ToListAsync. Only trials with at least one point carrying a phase, an artifact
            // flag of 1 or a non-zero oxygen value are kept. Every converted trial therefore has
            // at least one curve point, which CheckFor3PhasesAsync relies on when it indexes the
            // first and last point.
            var targetExams = (await dbContext.TrialsOxi
                                              .Include(t => t.Session)
                                              .ThenInclude(s => s.Patient) 
                                              .Where(t => t.Deleted == false && t.Session.Deleted == false)
                                              .ToListAsync())
                             .Where(t => t.CurvePoints.Cast<CurvePointOxi>().Any(cp => cp.PhaseType != PhaseType.Noone || cp.ArtefactPoint == 1 || cp.Oxygen != 0))
                             .ToList();
            
            // Each step reads one kind of per-point marker and then clears only that marker, so
            // their order does not change the result. Only the phase step reads OxiPhase rows from
            // the database.
            foreach (var oxiTrial in targetExams)
            {
                await UpgradePhases(dbContext, oxiTrial);
                await UpgradeArtifacts(oxiTrial);
                await UpgradeO2Steps(oxiTrial);
                
                // Marks the trial as modified, so the rebuilt phases, artifacts and O2 steps and
                // the cleared markers are all written by the single SaveChangesAsync below.
                dbContext.Update(oxiTrial);
            }
            
            // The once-only flag is written in the same save as the trial changes. A failed save
            // leaves the flag unset, and the conversion is tried again on the next start.
            var updatedSetting = new GlobalSetting { SettingKey = SettingKey.OximetryTestUpdated, Value = "1" };
            dbContext.Update(updatedSetting);
            await dbContext.SaveChangesAsync();
        }

        
        /// <summary>
        /// Turns each run of consecutive points with non-zero Oxygen into one TrialOxiO2Step
        /// spanning the first and last timestamps of the run; a point with Oxygen 0 closes the run.
        /// Amount and type come from the run's last point. Example: oxygen values 0, 20, 20, 0, 155
        /// give a continuous 2.0 step over the second and third points and a pulse 5 step at the
        /// last point, which is closed after the loop.
        /// </summary>
        private static Task UpgradeO2Steps(TrialOxi oxiTrial)
        {
            DateTime? startOxygenPhase = null;
            DateTime? endOxygenPhase = null;
            var targetOxygen = 0f;
            var oxyPhaseType = OxygenPhaseType.Continuos;
            // Existing steps are dropped, so the list is rebuilt only from the points.
            oxiTrial.O2Steps.Clear();
            
            foreach (var p in oxiTrial.CurvePoints.Cast<CurvePointOxi>())
            {
                if (p.Oxygen == 0)
                {
                    if (startOxygenPhase.HasValue)
                    {
                        var oxiStep = new TrialOxiO2Step
                        {
                            StartTime = startOxygenPhase.Value,
                            EndTime = endOxygenPhase.Value,
                            Amount = targetOxygen, 
                            OxygenPhaseType = oxyPhaseType,
                        };
                    
                        oxiTrial.O2Steps.Add(oxiStep);
                        startOxygenPhase = null;
                        endOxygenPhase = null;
                    }
                }
                else if (p.Oxygen > 0)
                {
                    // The start is kept from the run's first point; the end moves forward with
                    // every further non-zero point.
                    startOxygenPhase ??= p.TimeStamp;
                    endOxygenPhase = p.TimeStamp;
                    (targetOxygen, oxyPhaseType) = ParseOldOxygenPointValues(p.Oxygen);
                }
            }
            
            // Closes a run that lasts to the final point, since no zero point ended it.
            if (startOxygenPhase.HasValue)
            {
                var oxiStep = new TrialOxiO2Step
                {
                    StartTime = startOxygenPhase.Value,
                    EndTime = endOxygenPhase.Value,
                    Amount = targetOxygen, 
                    OxygenPhaseType = oxyPhaseType,
                };
                    
                oxiTrial.O2Steps.Add(oxiStep);
            }
            
            // Clears the per-point oxygen, so the trial no longer matches the conversion filter on
            // this account.
            oxiTrial.CurvePoints.Cast<CurvePointOxi>().ForEach(p => p.Oxygen = 0);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Decodes the old single-byte oxygen encoding. Above 150 the byte is a pulse value: 150 is
        /// subtracted, and results above 10 are divided by 10. So 155 gives pulse 5, 160 gives
        /// pulse 10, and 175 gives 25 and then 2.5. Up to 150 the byte is a continuous value in
        /// tenths, so 20 gives 2.0 and 150 gives 15.0.
        /// </summary>
        private static (float target, OxygenPhaseType oxyPhaseType) ParseOldOxygenPointValues(byte oxiValue)
        {
            if (oxiValue > 150)
            {
                float target = oxiValue - 150;
                
                target = target > 10 ? target / 10 : target;
                
                return (target, OxygenPhaseType.Pulse);
            }
            
            return (oxiValue / 10.0f, OxygenPhaseType.Continuos);
        }

        /// <summary>
        /// Turns each run of consecutive points with ArtefactPoint 1 into one TrialOxiArtifact from
        /// the run's first to last timestamp. A point with 0 closes the run; any other value
        /// neither extends nor closes it. Example: flags 0, 1, 1, 0, 1 give one artifact over the
        /// second and third points and a single-point artifact at the last point.
        /// </summary>
        private static Task UpgradeArtifacts(TrialOxi oxiTrial)
        {
            DateTime? artifactStart = null;
            DateTime? artifactEnd = null;
            oxiTrial.Artifacts.Clear();
            
            foreach (var p in oxiTrial.CurvePoints.Cast<CurvePointOxi>())
            {
                if (p.ArtefactPoint == 0)
                {
                    if (artifactStart.HasValue)
                    {
                        var artifact = new TrialOxiArtifact
                        {
                            StartTime = artifactStart.Value,
                            EndTime = artifactEnd.Value,
                        };
                    
                        oxiTrial.Artifacts.Add(artifact);
                        artifactStart = null;
                        artifactEnd = null;
                    }
                }
                else if (p.ArtefactPoint == 1)
                {
                    artifactStart ??= p.TimeStamp;
                    artifactEnd = p.TimeStamp;
                }
            }
            
            if (artifactStart.HasValue)
            {
                var artifact = new TrialOxiArtifact
                {
                    StartTime = artifactStart.Value,
                    EndTime = artifactEnd.Value,
                };
                    
                oxiTrial.Artifacts.Add(artifact);
            }
            
            // Clears the flags after conversion, so the artifact records are the only remaining
            // trace of them.
            oxiTrial.CurvePoints.Cast<CurvePointOxi>().ForEach(p => p.ArtefactPoint = 0);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Rebuilds the phases from per-point PhaseType. A point whose type differs from the
        /// current one opens a phase when none is open. If a phase is open, that point closes it
        /// and resets the current type to Unknown, and the next typed point opens the new phase.
        /// Points of the current type extend the end, and Noone points are skipped. Example: types
        /// A, A, Noone, B, B give phase A over the first two points and phase B at the fifth point.
        /// </summary>
        private static async Task UpgradePhases(ValneviaDbContext dbContext, TrialOxi oxiTrial)
        {
            DateTime? startPhase = null;
            DateTime? endPhase = null;
            var type = PhaseType.Unknown;
            oxiTrial.Phases.Clear();
            
            foreach (var p in oxiTrial.CurvePoints.Cast<CurvePointOxi>())
            {
                if (p.PhaseType != type && p.PhaseType != PhaseType.Noone)
                {
                    if (startPhase == null)
                    {
                        startPhase = p.TimeStamp;
                        endPhase = p.TimeStamp;
                        type = p.PhaseType;
                        continue;
                    }
                    
                    // Resolves the OxiPhase row for the type being closed. The trial's sub-type
                    // decides whether a Baseline maps to the rest phase.
                    var oxiPhase = await GetSpecificPhaseAsync(type, dbContext, oxiTrial.TrialSubType);
                    
                    var trialOxiPhase = new TrialOxiPhase
                    {
                        StartTime = startPhase.Value,
                        EndTime = endPhase.Value,
                        OxiPhase = oxiPhase
                    };
                    
                    oxiTrial.Phases.Add(trialOxiPhase);
                    startPhase = null;
                    endPhase = null;
                    type = PhaseType.Unknown;
                }
                else if(p.PhaseType != PhaseType.Noone && type != PhaseType.Unknown)
                {
                    startPhase ??= p.TimeStamp;
                    endPhase = p.TimeStamp;
                    type = p.PhaseType;
                }
            }
            
            // Closes the last open phase, which only a later differing type would otherwise end.
            if (startPhase.HasValue)
            {
                var oxiPhase = await GetSpecificPhaseAsync(type, dbContext, oxiTrial.TrialSubType);
                    
                var trialOxiPhase = new TrialOxiPhase
                {
                    StartTime = startPhase.Value,
                    EndTime = endPhase.Value,
                    OxiPhase = oxiPhase
                };
                    
                oxiTrial.Phases.Add(trialOxiPhase);
            }

            // Six-minute walk trials must end with exactly Baseline, Exercise and Recovery phases;
            // CheckFor3PhasesAsync fills in any that are missing.
            if (oxiTrial.TrialSubType == TrialSubTypeCode.Oxi6MWT)
            {
                await CheckFor3PhasesAsync(oxiTrial, dbContext);
            }
            
            // Reset only after the phase list is built, because the loop above reads these values.
            oxiTrial.CurvePoints.Cast<CurvePointOxi>().ForEach(p => p.PhaseType = PhaseType.Noone);
        }

        /// <summary>
        /// Finds the first Baseline, Exercise and Recovery phase by the linked OxiPhase type. Any
        /// missing phase is built from the curve's first and last timestamps and the bounds of its
        /// neighbours, with 1 ms gaps between adjacent phases. When all three exist nothing
        /// changes. Otherwise the list is replaced by exactly these three, in that order.
        /// </summary>
        private static async Task CheckFor3PhasesAsync(TrialOxi trialOxi, ValneviaDbContext dbContext)
        {
            var baselinePhase = trialOxi.Phases.FirstOrDefault(p => p.OxiPhase.PhaseType.GetValueOrDefault() == PhaseType.Baseline);
            var walkPhase = trialOxi.Phases.FirstOrDefault(p => p.OxiPhase.PhaseType.GetValueOrDefault() == PhaseType.Exercise);
            var recoveryPhase = trialOxi.Phases.FirstOrDefault(p => p.OxiPhase.PhaseType.GetValueOrDefault() == PhaseType.Recovery);

            if (baselinePhase != null && walkPhase != null && recoveryPhase != null) return; //All phases are present
            
            // The seven checks below cover every combination with at least one phase missing, and
            // each one fills in all three variables, so exactly one of them runs.
            if (baselinePhase == null && walkPhase == null && recoveryPhase == null)
            {
                //Create new Baseline, Walk and Recovery phases based on the curve points timestamp
                var oneThirdDuration = (trialOxi.CurvePoints[^1].TimeStamp - trialOxi.CurvePoints[0].TimeStamp) / 3.0;
                // Example: points from 0 to 30 minutes give Baseline 0 to 10:00, Exercise
                // 10:00.001 to 20:00 and Recovery 20:00.001 to 30:00. The Exercise end is the
                // Baseline end plus one third, without the extra millisecond.
                baselinePhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Baseline, trialOxi.CurvePoints[0].TimeStamp, trialOxi.CurvePoints[0].TimeStamp + oneThirdDuration, dbContext);
                walkPhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Exercise, baselinePhase.EndTime.AddMilliseconds(1), baselinePhase.EndTime + oneThirdDuration, dbContext);
                recoveryPhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Recovery, walkPhase.EndTime.AddMilliseconds(1), trialOxi.CurvePoints[^1].TimeStamp, dbContext);
            }

            // When only Baseline exists, the time after it is halved. Example: a Baseline ending
            // at 10 minutes and a last point at 30 give Exercise 10:00.001 to 20:00 and Recovery
            // 20:00.001 to 30:00.
            if (baselinePhase != null && walkPhase == null && recoveryPhase == null)
            {
                var halvedDuration = (trialOxi.CurvePoints[^1].TimeStamp - baselinePhase.EndTime) / 2.0;
                walkPhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Exercise, baselinePhase.EndTime.AddMilliseconds(1), baselinePhase.EndTime + halvedDuration, dbContext);
                recoveryPhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Recovery, walkPhase.EndTime.AddMilliseconds(1), trialOxi.CurvePoints[^1].TimeStamp, dbContext);
            }
            
            // When only Exercise exists, Baseline takes everything before it and Recovery
            // everything after it, each kept 1 ms clear of the Exercise bounds.
            if (baselinePhase == null && walkPhase != null && recoveryPhase == null)
            {
                baselinePhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Baseline, trialOxi.CurvePoints[0].TimeStamp, walkPhase.StartTime.AddMilliseconds(-1), dbContext);
                recoveryPhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Recovery, walkPhase.EndTime.AddMilliseconds(1), trialOxi.CurvePoints[^1].TimeStamp, dbContext);
            }

            // When only Recovery exists, the time before it is halved: Baseline takes the first
            // half, and Exercise runs from there to 1 ms before Recovery.
            if (baselinePhase == null && walkPhase == null && recoveryPhase != null)
            {
                var halvedDuration = (recoveryPhase.StartTime - trialOxi.CurvePoints[0].TimeStamp) / 2.0;
                baselinePhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Baseline, trialOxi.CurvePoints[0].TimeStamp, trialOxi.CurvePoints[0].TimeStamp + halvedDuration, dbContext);
                walkPhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Exercise, baselinePhase.EndTime.AddMilliseconds(1), recoveryPhase.StartTime.AddMilliseconds(-1), dbContext);
            }
            
            // When two phases exist, only the missing one is added, bounded by its neighbours or
            // by the curve's first or last point.
            if (baselinePhase != null && walkPhase == null && recoveryPhase != null)
            {
                walkPhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Exercise, baselinePhase.EndTime.AddMilliseconds(1), recoveryPhase.StartTime.AddMilliseconds(-1), dbContext);
            }
            
            if (baselinePhase != null && walkPhase != null && recoveryPhase == null)
            {
                recoveryPhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Recovery, walkPhase.EndTime.AddMilliseconds(1), trialOxi.CurvePoints[^1].TimeStamp, dbContext);
            }
            
            if (baselinePhase == null && walkPhase != null && recoveryPhase != null)
            {
                baselinePhase = await CreateNewOxiPhaseFor6Mwt(PhaseType.Baseline, trialOxi.CurvePoints[0].TimeStamp, walkPhase.StartTime.AddMilliseconds(-1), dbContext);
            }
            
            // The list is replaced even when only one phase was added, so phases of other types
            // and any duplicates are removed.
            trialOxi.Phases.Clear();
            trialOxi.Phases.Add(baselinePhase);
            trialOxi.Phases.Add(walkPhase);
            trialOxi.Phases.Add(recoveryPhase);
        }

        /// <summary>
        /// Builds an unsaved TrialOxiPhase with the given bounds. The OxiPhase is looked up as a
        /// six-minute walk phase, so Baseline is matched by type rather than mapped to the rest
        /// phase.
        /// </summary>
        private static async Task<TrialOxiPhase> CreateNewOxiPhaseFor6Mwt(PhaseType phaseType, DateTime startTime, DateTime endTime, ValneviaDbContext dbContext)
        {
            var oxiPhase = await GetSpecificPhaseAsync(phaseType, dbContext, TrialSubTypeCode.Oxi6MWT);
            
            return new TrialOxiPhase
            {
                StartTime = startTime,
                EndTime = endTime,
                OxiPhase = oxiPhase
            };
        }
        
        /// <summary>
        /// Picks the OxiPhase row in a fixed order. Outside a six-minute walk, Baseline maps to the
        /// row described as rest. Otherwise it takes the first row whose PhaseType matches, then a
        /// row whose description equals the enum name ignoring case, then the row described as
        /// generic. It returns null when no step finds a row. Example: Exercise with no row typed
        /// Exercise falls back to a row described as exercise.
        /// </summary>
        private static async Task<OxiPhase> GetSpecificPhaseAsync(PhaseType phaseType, ValneviaDbContext dbContext, TrialSubTypeCode trialType)
        {
            if (phaseType == PhaseType.Baseline && trialType != TrialSubTypeCode.Oxi6MWT)
            {
                var restPhase = await dbContext.Set<OxiPhase>().FirstOrDefaultAsync(p => p.Description.ToLower() == "rest");
                return restPhase;
            }
            
            var phase = await dbContext.Set<OxiPhase>().FirstOrDefaultAsync(p => p.PhaseType == phaseType);
            
            if (phase != null) return phase;
            
            phase = await dbContext.Set<OxiPhase>().FirstOrDefaultAsync(p => p.Description.ToLower() == phaseType.ToString().ToLower());
            
            if (phase != null) return phase;
            
            var genericPhase = await dbContext.Set<OxiPhase>().FirstOrDefaultAsync(p => p.Description.ToLower() == "generic");
            return genericPhase;
        }
        
        /// <summary>
        /// Writes the URL protocol registration on every call. Failures are swallowed inside, so
        /// startup continues without it.
        /// </summary>
        public static IServiceCollection ManageRegistry(this IServiceCollection services)
        {
            SetUrlProtocolRegistryKey();

            return services;
        }

        /// <summary>
        /// Uses the process's own arguments. The first element from Environment.GetCommandLineArgs
        /// is the executable path, which matches none of the switches.
        /// </summary>
        public static IServiceCollection SetConfigurationFromAppArgs(this IServiceCollection services)
            => services.SetConfigurationFromAppArgs(Environment.GetCommandLineArgs());

        /// <summary>
        /// Registers one IAppConfiguration and, when an interoperability mode is chosen, the unit
        /// of work that serves patients for it. Precedence: the network version gets defaults
        /// without touching the database. Otherwise the first argument that produces a
        /// configuration wins, then the interoperability connection stored in global settings, then
        /// defaults.
        /// </summary>
        public static IServiceCollection SetConfigurationFromAppArgs(this IServiceCollection services, string[] appArgs)
        {
            if (StartupConfigurationService.IsNetVersion())
            {
                var appConfiguration = new AppConfiguration();
                services.AddSingleton<IAppConfiguration>(appConfiguration);
                return services;
            }
            // Blocks until the migration task has finished, because the code below reads settings
            // and connections that migrations and seeding may still be creating.
            MigrationUtility.WaitForMigrationCompletion();

            AppConfiguration appConfig = null;

            // Each BuildServiceProvider call in this method creates a separate provider, so
            // services taken from them are distinct from those the host creates later. The one
            // context obtained here is captured by every unit-of-work factory registered below.
            var dbContextFactory = services.BuildServiceProvider().GetRequiredService<IAppContextFactory>();
            var dbContext = dbContextFactory.GetAppContext();
            var logEntryRepository = services.BuildServiceProvider().GetRequiredService<ILogEntryRepository>();

            // The file-based DDS configurations are registered as IDDSConfigurations and are also
            // used to match the provider named in a URL or the stored DDS connection. With none
            // loaded, no DDS mode can be selected.
            var ddsConfigurations = DDSConfigurationsList.LoadFromFile();
            if (ddsConfigurations.Count > 0)
            {
                var ddsConfiguration = new DDSConfigurations(ddsConfigurations);
                services.AddSingleton<IDDSConfigurations>(ddsConfiguration);
            }
            
            if (appArgs.Length != 0)
            {
                for (var i = 0; i < appArgs.Length; i++)
                {
                    // A URL argument selects DDS when its query has interoperability=dds and a
                    // provider whose name matches a loaded configuration, ignoring case. A
                    // provider with no match leaves appConfig null, and the argument goes on to
                    // the switch checks.
                    if (appArgs[i].StartsWith("mirspiro://"))
                    {
                        var url = new Uri(appArgs[i]);
            
                        var queryParams = System.Web.HttpUtility.ParseQueryString(url.Query);

                        if (!string.IsNullOrEmpty(queryParams["interoperability"]) && queryParams["interoperability"] == "dds")
                        {
                            if (!string.IsNullOrEmpty(queryParams["provider"]))
                            {
                                var ddsService = services.BuildServiceProvider().GetRequiredService<IDDSService>();
                                var ddsConfiguration = ddsConfigurations.FirstOrDefault(c => string.Equals(c.DDSConfigurationItem.ProviderName, queryParams["provider"], StringComparison.CurrentCultureIgnoreCase));
                                if (ddsConfiguration != null)
                                {
                                    // The access token is stored in EndpointUrl with a Bearer
                                    // prefix, so accessToken=abc gives "Bearer abc". Username and
                                    // password come straight from the query, and missing keys give
                                    // null.
                                    var configuration = new ValneviaSupportedProviderInteroperabilityConfiguration
                                    {
                                        EndpointUrl = !string.IsNullOrEmpty(queryParams["accessToken"]) ? "Bearer " + queryParams["accessToken"] : null,
                                        EndpointUsername = queryParams["username"],
                                        EndpointPassword = queryParams["password"]
                                    };

                                    // The factory captures the shared context and repository, and
                                    // the single DDSPatientUnitOfWork created on first resolution
                                    // uses them.
                                    services.AddSingleton<IPatientListUnitOfWork>(_ => new DDSPatientUnitOfWork(ddsService, configuration, ddsConfiguration.DDSConfigurationItem, dbContext, logEntryRepository));
                                    
                                    // Entities loaded while choosing the mode are detached, so
                                    // they are not left tracked in the context the unit of work
                                    // keeps using.
                                    dbContext.ChangeTracker.Clear();
                            
                                    appConfig = new AppConfiguration
                                    {
                                         InteroperabilityStandard = InteroperabilityStandard.DDS_VALNEVIA,
                                         IsSinglePatientMode = ddsConfiguration.AppConfigurationItem.IsSinglePatientMode,
                                         CanNavigateMainMenu = ddsConfiguration.AppConfigurationItem.CanNavigateMainMenu,
                                         CanPerformRealTimeTests = ddsConfiguration.AppConfigurationItem.CanPerformRealTimeTests,
                                         CanNavigateToAnotherSession = ddsConfiguration.AppConfigurationItem.CanNavigateToAnotherSession
                                     };
                                }
                            }
                        }
                    }
                    
                    // Switches are compared in upper case, so /x and /X are equal. A mirspiro URL
                    // argument also reaches this switch but matches no case.
                    var appArgument = appArgs[i].ToUpper();
                    switch (appArgument)
                    {
                        case "/X":
                        case "/V":
                            // /X runs in test mode and /V in read-only session mode. Read mode
                            // turns off main menu navigation, real-time tests and moving to
                            // another session. Example: arguments app.exe /v give READ_SESSION
                            // with all three flags false.
                            var xProtocolMode = appArgument == "/X" ? XProtocolMode.PERFORM_TESTS : XProtocolMode.READ_SESSION;
                            var exchangeFolder = ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder;
                            // The X-protocol unit of work receives the interoperability app-data
                            // folder along with the shared context and repository.
                            services.AddSingleton<ISinglePatientUnitOfWork>(_ => new XChangeProtocolUnitOfWork(exchangeFolder, xProtocolMode, dbContext, logEntryRepository));

                            appConfig = new AppConfiguration
                            {
                                InteroperabilityStandard = InteroperabilityStandard.XChangeProtocol,
                                IsSinglePatientMode = true,
                                CanNavigateMainMenu = xProtocolMode == XProtocolMode.PERFORM_TESTS,
                                CanPerformRealTimeTests = xProtocolMode == XProtocolMode.PERFORM_TESTS,
                                CanNavigateToAnotherSession = xProtocolMode == XProtocolMode.PERFORM_TESTS
                            };
                            break;
                        case "/RFI":
                            // RFI mode always performs tests and allows full navigation.
                            services.AddSingleton<ISinglePatientUnitOfWork>(_ => new RfiUnitOfWork(XProtocolMode.PERFORM_TESTS, dbContext, logEntryRepository));
                            
                            appConfig = new AppConfiguration
                            {
                                InteroperabilityStandard = InteroperabilityStandard.RfiProtocol,
                                IsSinglePatientMode = true,
                                CanNavigateMainMenu = true,
                                CanPerformRealTimeTests = true,
                                CanNavigateToAnotherSession = true
                            };
                            break;
                        case "/CNAMTS":
                            var cnamExchangeFolder = ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder;
                            // CNAMTS uses the same app-data folder as the X protocol and always
                            // runs in test mode.
                            services.AddSingleton<ISinglePatientUnitOfWork>(_ => new CnamUnitOfWork(cnamExchangeFolder, XProtocolMode.PERFORM_TESTS, dbContext, logEntryRepository));

                            appConfig = new AppConfiguration
                            {
                                InteroperabilityStandard = InteroperabilityStandard.Cnam_Fct,
                                IsSinglePatientMode = true,              
                                CanNavigateMainMenu = true,
                                CanPerformRealTimeTests = true,
                                CanNavigateToAnotherSession = true
                            };
                            break;
                        case "/GDT":
                            var gdtFolder = ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder;
                            // GDT also uses that folder; its unit of work takes no protocol mode.
                            services.AddSingleton<ISinglePatientUnitOfWork>(_ => new GDTUnitOfWork(gdtFolder, dbContext, logEntryRepository));
                            
                            appConfig = new AppConfiguration
                            {
                                InteroperabilityStandard = InteroperabilityStandard.GDT,
                                IsSinglePatientMode = true,
                                CanNavigateMainMenu = true,
                                CanPerformRealTimeTests = true,
                                CanNavigateToAnotherSession = true
                            };
                            break;
                    }

                    // Checked after each argument, so the first argument that yields a
                    // configuration decides the mode and later arguments are ignored.
                    if (appConfig != null)
                    {
                        services.AddSingleton<IAppConfiguration>(appConfig);
                        return services;
                    }
                }
            }

            // Reached only when no argument chose a mode. The setting holds the id of the active
            // interoperability connection as text, and int.Parse throws if that text is not a
            // whole number.
            var interoperabilityConnectionType = dbContext.GlobalSettings.FirstOrDefault(s => !s.Deleted && s.SettingKey == SettingKey.Interoperability_Connection_Id);
            if (interoperabilityConnectionType != null)
            {
                var interoperabilityConnectionTypeId = int.Parse(interoperabilityConnectionType.Value);
                // Find looks the connection up by primary key. A missing row leaves appConfig
                // null, so defaults are used.
                var interoperabilityConnection = dbContext.InteroperabilityConnections.Find(interoperabilityConnectionTypeId);
                if (interoperabilityConnection != null)
                {
                    // HL7 needs at least one configuration, and only the first is read. The
                    // defaults are single-patient mode without sending results, and the web
                    // service standard keeps them.
                    if (interoperabilityConnection.Provider is ValneviaSupportedProvider.VALNEVIA_HL7 && interoperabilityConnection.InteroperabilityConfigurations.Any())
                    {
                        var setAsSinglePatientMode = true;
                        var canSendResultsViaInteroperability = false;

                        var configuration = interoperabilityConnection.InteroperabilityConfigurations[0] as ValneviaSupportedProviderInteroperabilityConfiguration;
                        var interoperabilityStandard = configuration.InteroperabilityStandard;

                        var endpointUrlOrFileSystemPath = configuration.EndpointUrl;
                        var endpointUsername = configuration.EndpointUsername;
                        var endpointPassword = configuration.EndpointPassword;

                        // HL7 2.5.1 is used when the settings JSON has no HL7Standard entry.
                        var hl7Standard = HL7Standard.Hl7Version251;

                        var hL7PatientParser = services.BuildServiceProvider().GetRequiredService<IHL7PatientParser>();
                        
                        // InteroperabilitySettings is JSON. Only its HL7Standard entry is read,
                        // lower-cased and matched against HL7Standard enum names ignoring case.
                        var jsonObject = configuration.InteroperabilitySettings != null ? JsonNode.Parse(configuration.InteroperabilitySettings) : null;
                        var jsonValue = jsonObject?["HL7Standard"]?.ToString()?.ToLower();

                        if (!string.IsNullOrEmpty(jsonValue))
                        {
                            var supportedStandards = Enum.GetValues<HL7Standard>();
                            var supportedStandard = supportedStandards.First(enumValue => enumValue.ToString().Equals(jsonValue, StringComparison.CurrentCultureIgnoreCase));
                            if (supportedStandard != default)
                            {
                                hl7Standard = supportedStandard;
                            }
                        }

                        switch (interoperabilityStandard)
                        {
                            // The web service standard registers a single-patient unit of work.
                            // The file system and WebSocket standards register a patient-list unit
                            // of work instead and allow sending results.
                            case InteroperabilityStandard.VALNEVIA_HL7_WebService:
                                var hl7WebApiService = services.BuildServiceProvider().GetRequiredService<IHL7WebApiService>();
                                services.AddSingleton<ISinglePatientUnitOfWork>(_ => new ValneviaHL7WebServicePatientUnitOfWork(endpointUrlOrFileSystemPath, hl7WebApiService, hL7PatientParser, dbContext, logEntryRepository, endpointUsername, endpointPassword));

                                break;

                            case InteroperabilityStandard.VALNEVIA_HL7_FileSystem:
                                setAsSinglePatientMode = false;
                                canSendResultsViaInteroperability = true;
                                var hL7FileService = services.BuildServiceProvider().GetRequiredService<IHL7FileService>();
                                services.AddSingleton<IPatientListUnitOfWork>(_ => new ValneviaHl7FileSystemPatientUnitOfWork(endpointUrlOrFileSystemPath, hl7Standard, hL7FileService, dbContext, logEntryRepository));

                            break;
                            
                            case InteroperabilityStandard.WebSocketHl7:
                                setAsSinglePatientMode = false;
                                canSendResultsViaInteroperability = true;
                                var hl7Service = services.BuildServiceProvider().GetRequiredService<DrataRa.Services.HL7.IHL7WebSocketService>();
                                var webSocketHost = endpointUrlOrFileSystemPath?.Split(":")[0] ?? "0.0.0.0";
                                var webSocketPort = endpointUrlOrFileSystemPath != null ? int.Parse(endpointUrlOrFileSystemPath.Split(":")[1]) : 1024;
                                services.AddSingleton<IPatientListUnitOfWork>(_ => new ValneviaHL7WebSocketPatientUnitOfWork(hl7Service, hl7Standard, dbContext, logEntryRepository, webSocketHost, webSocketPort));

                                break;
                        }
                        
                        dbContext.ChangeTracker.Clear();
                        
                        appConfig = new AppConfiguration
                        {
                             InteroperabilityStandard = interoperabilityStandard,
                             InteroperabilityProvider = ValneviaSupportedProvider.VALNEVIA_HL7,
                             IsSinglePatientMode = setAsSinglePatientMode,
                             CanNavigateMainMenu = true,
                             CanPerformRealTimeTests = true,
                             CanNavigateToAnotherSession = true,
                             CanSendResultsViaInteroperability = canSendResultsViaInteroperability
                        };
                    }
                    else if (interoperabilityConnection?.Provider is ValneviaSupportedProvider.DDS)
                    {
                        if (interoperabilityConnection.InteroperabilityConfigurations.Count > 0)
                        {
                            var configuration = interoperabilityConnection.InteroperabilityConfigurations[0] as ValneviaSupportedProviderInteroperabilityConfiguration;
                            var interoperabilityStandard = configuration.InteroperabilityStandard;
                            var ddsService = services.BuildServiceProvider().GetRequiredService<IDDSService>();
                            // A stored DDS connection is matched to a file configuration whose
                            // InteroperabilityId equals the numeric value of the connection's
                            // standard. Without a match, defaults are used.
                            var ddsConfiguration = ddsConfigurations.FirstOrDefault(c => c.DDSConfigurationItem.InteroperabilityId == (int)interoperabilityStandard);
                            if (ddsConfiguration != null)
                            {
                                services.AddSingleton<IPatientListUnitOfWork>(_ => new DDSPatientUnitOfWork(ddsService, configuration, ddsConfiguration.DDSConfigurationItem, dbContext, logEntryRepository));
                                
                                dbContext.ChangeTracker.Clear();
                        
                                appConfig = new AppConfiguration
                                {
                                     InteroperabilityStandard = interoperabilityStandard,
                                     IsSinglePatientMode = ddsConfiguration.AppConfigurationItem.IsSinglePatientMode,
                                     CanNavigateMainMenu = ddsConfiguration.AppConfigurationItem.CanNavigateMainMenu,
                                     CanPerformRealTimeTests = ddsConfiguration.AppConfigurationItem.CanPerformRealTimeTests,
                                     CanNavigateToAnotherSession = ddsConfiguration.AppConfigurationItem.CanNavigateToAnotherSession
                                 };
                            }
                        }
                    }
                    else if (interoperabilityConnection?.Provider is ValneviaSupportedProvider.DORTARIO)
                    {
                        if (interoperabilityConnection.InteroperabilityConfigurations.Count > 0)
                        {
                            var configuration = interoperabilityConnection.InteroperabilityConfigurations[0] as ValneviaSupportedProviderInteroperabilityConfiguration;
                            var interoperabilityStandard = configuration.InteroperabilityStandard;
                            var dortarioService = services.BuildServiceProvider().GetRequiredService<IDortarioService>();
                                    
                            // Dortario always uses a patient list, never single-patient mode, and
                            // needs no file configuration.
                            services.AddSingleton<IPatientListUnitOfWork>(_ => new DortarioUnitOfWork(dortarioService, configuration, dbContext, logEntryRepository));
                            
                            dbContext.ChangeTracker.Clear();
                        
                            appConfig = new AppConfiguration
                            {
                                 InteroperabilityStandard = interoperabilityStandard,
                                 InteroperabilityProvider = ValneviaSupportedProvider.DORTARIO,
                                 IsSinglePatientMode = false,
                                 CanNavigateMainMenu = true,
                                 CanPerformRealTimeTests = true,
                                 CanNavigateToAnotherSession = true
                             };
                        }
                    }
                }
            }

            // Cleared again on every path that reaches this point, including when no connection
            // matched.
            dbContext.ChangeTracker.Clear();
            
            // Defaults apply when neither the arguments nor the stored settings chose a mode.
            appConfig ??= new AppConfiguration();
            
            services.AddSingleton<IAppConfiguration>(appConfig);
            return services;
        }
        
        /// <summary>
        /// Returns false without further work when no migrations are pending. Otherwise it may
        /// offer a backup, then applies the migrations. Migration errors are logged and not
        /// rethrown, and the method still reports that migrations were pending.
        /// </summary>
        private static async Task<bool> CheckForPendingMigration(ValneviaDbContext dbContext)
        {
            var shouldRunMigrations = (await dbContext.Database
                                                      .GetPendingMigrationsAsync())
                                                      .Any();
            
            if (!shouldRunMigrations) return false;
        
            ValneviaLogger.WriteDebugLog($"-- --  Pending Migrations > 0 ");

            var appliedMigrations = await dbContext.Database.GetAppliedMigrationsAsync();
            // The backup offer applies only to an existing database: applied migrations must exist
            // and a Wants_To_Go_From_1x_To_2x setting must be present. A fresh database goes
            // straight to MigrateAsync.
            if (appliedMigrations.Any())
            {
                ValneviaLogger.WriteDebugLog($"-- --  Applied Migrations > 0 ");

                if (dbContext.Database.IsSqlite())
                {
                    if (dbContext.GlobalSettings.Any(s => s.SettingKey == SettingKey.Wants_To_Go_From_1x_To_2x))
                    {
                        AskForBackupBeforeMigration(dbContext);
                    }
                }
            }
            
            try
            {
                await dbContext.Database.MigrateAsync();
            }
            catch (Exception e)
            {
                ValneviaLogger.WriteErrorLog(e.Message);
                ValneviaLogger.WriteErrorLog(e.InnerException);
            }

            return true;
        }

        // Asks (Windows dialogs) whether to back the database up before migrating it, and backs it up
        private static void AskForBackupBeforeMigration(ValneviaDbContext dbContext)
        {
            ValneviaLogger.WriteDebugLog($"-- -- Date not null");

            // The box has no owner window and uses DefaultDesktopOnly, which shows it on the
            // active desktop. This method runs on the background task started by ManageMigrations.
            var result = MessageBox.Show(
                AppResources.StartUpBackupQuestion + Environment.NewLine +
                AppResources4.YouWillFindTheBackup + " " + ValneviaFilePaths.ValneviaSpiroBackupFolder, "VALNEVIA Spiro",
                                     MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                                     MessageBoxOptions.DefaultDesktopOnly);

            if (result == DialogResult.Yes)
            {
                // The timestamped name, in yyyyMMdd_HHmmss form, is used for both the user's copy
                // and the copy in the default backup folder.
                var fileName = $"VALNEVIASpiroBackup{DateTime.Now:yyyyMMdd_HHmmss}.mirdb";
                var filter = "VALNEVIA DB (*.mirdb)|*.mirdb";
                // The save dialog opens in the user's desktop folder.
                var initialFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
                
                
                // Creates the default backup folder first, so the second copy below has a target.
                if (!Directory.Exists(ValneviaFilePaths.ValneviaSpiroBackupFolder)) Directory.CreateDirectory(ValneviaFilePaths.ValneviaSpiroBackupFolder);
                // The save dialog runs on an STA thread, because Windows Forms file dialogs need
                // one and this code runs on a thread-pool thread.
                var saveFilePath = DialogHelpers.ShowSaveFileDialogOnStaThread("Backup", initialFolder, fileName, filter);
                // A cancelled dialog returns an empty path, which skips only this copy; the copy
                // to the default backup folder below is still made.
                if (!string.IsNullOrEmpty(saveFilePath))
                {
                    var valneviaDbContext = (ValneviaDbContext)dbContext;
                    // For SQLite, the connection's DataSource is the path of the current database
                    // file.
                    var currentDbFile = valneviaDbContext.Database.GetDbConnection().DataSource;
                    BackupRestoreUtility.SecurityBackup(currentDbFile, saveFilePath);
                }
                
                //Backing up to default backup folder
                var defaultBackupFile = Path.Combine(ValneviaFilePaths.ValneviaSpiroBackupFolder, fileName);
                BackupRestoreUtility.SecurityBackup(@"C:\\VALNEVIA\\ValneviaSpiro\\2x\\mirspiro2x.mirdb",defaultBackupFile);
            }
        }

        /// <summary>
        /// Adds the WebApi_Config setting only when none exists. The setting is attributed to the
        /// given super user and saved immediately.
        /// </summary>
        private static async Task SeedSettingKeysIfNotExist(ValneviaDbContext dbContext, int superUserId)
        {
            var webApiConfigSetting = await dbContext.GlobalSettings.FirstOrDefaultAsync(s => s.SettingKey == SettingKey.WebApi_Config);
            if(webApiConfigSetting != null) return;

            webApiConfigSetting = new GlobalSetting
            {
                SettingKey = SettingKey.WebApi_Config,
                Value = WebApiConfigCode,
                CreationDate = DateTime.Now,
                UserId = superUserId,
            };
            
            dbContext.Add(webApiConfigSetting);
            await dbContext.SaveChangesAsync();
        }
        
        /// <summary>
        /// Compares against an untracked snapshot of saved connections. It adds one
        /// InteroperabilityConnection for each enum value that is currently supported and not yet
        /// stored, named by its custom string, so running it again adds nothing new. Every seeded
        /// row gets the same fixed creation date.
        /// </summary>
        private static async Task SeedInteroperabilityProviders(ValneviaDbContext dbContext)
        {
            var savedProviders = dbContext.InteroperabilityConnections.AsNoTracking().ToList();

            foreach (var provider in EnumUtility<ValneviaSupportedProvider>.GetEnumerable())
            {
                if (savedProviders.All(p => p.Provider != provider) && provider.IsCurrentlySupported())
                {
                    dbContext.Add(
                              new InteroperabilityConnection
                              {
                                  CreationDate = new DateTime(2019, 10, 10),
                                  Provider = provider,
                                  Name = provider.ToCustomString()
                              });
                }
            }
            
            // Saves even when nothing was added, in which case no rows are written.
            await dbContext.SaveChangesAsync();
        }
        
        /// <summary>
        /// Registers a per-user URL protocol under HKEY_CURRENT_USER\Software\Classes. The default
        /// value and the empty URL Protocol value mark the key as a protocol handler. The
        /// shell\open\command key launches the running executable with the URL as its argument, and
        /// SetConfigurationFromAppArgs later reads that argument.
        /// </summary>
        private static void SetUrlProtocolRegistryKey()
        {
            try
            {
                using var key = Registry.CurrentUser.CreateSubKey("Software\\Classes\\ValneviaSpiro");
                if (key != null)
                {
                    key.SetValue(string.Empty, "URL:mirspiro");
                    key.SetValue("URL Protocol", string.Empty);
                }

                using var shellOpenCommand = Registry.CurrentUser.CreateSubKey("Software\\Classes\\ValneviaSpiro\\shell\\open\\command");
                {
                    // %1 is replaced by the opened URL. When MainModule is null, the command holds
                    // only the argument placeholder.
                    shellOpenCommand?.SetValue(string.Empty, Process.GetCurrentProcess().MainModule?.FileName + " %1");
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Returns the id of the first existing super user. If there is none, it creates one admin
        /// super user with the fixed username and returns the id that SaveChangesAsync assigns. The
        /// creator is set to 1 and the editor and remover to 0, whatever id the new user gets.
        /// </summary>
        private static async Task<int> SeedSuperUserIfNotExists(ValneviaDbContext dbContext)
        {
            var user = await dbContext.Users.FirstOrDefaultAsync(u => u.IsSuperUser);
            
            if (user != null)
            {
                return user.Id;
            }

            user = new User
            {
                Username = ValneviaSpiroUserName,
                CreationDate = DateTime.Now,
                LastEditorId = 0,
                CreatorId = 1,
                RemoverId = 0,
                UserType = UserType.Admin,
                IsSuperUser = true
            };
            dbContext.Add(user);
            await dbContext.SaveChangesAsync();
            return user.Id;
        }
    }
}
