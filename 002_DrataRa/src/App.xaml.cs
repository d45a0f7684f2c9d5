/*
 * Start of the main program: builds the dependency-injection host (database selection with the licence checks, migrations,
 * URL protocol, view models, units of work, services, then the configuration the command-line arguments ask for),
 * publishes its provider through DrataRaDependencyInjector, sets the log paths and shows the main window.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using DrataRa.Extensions;
using DrataRa.Helper.Utilities;
using DrataRa.Services.Startup;
using DrataRa.Views;
using SeltaVel;
using ValneviaUtilities;

namespace DrataRa;

public partial class App : Application
{
    private static IHost AppHost { get; set; }

    public App()
    {
        ValneviaLogger.ErrorLogFilePath = ValneviaFilePaths.ValneviaSpiroErrorLogFolder;
        ValneviaLogger.DebugLogFilePath = ValneviaFilePaths.ValneviaSpiroDebugLogFolder;

        AppHost = Host.CreateDefaultBuilder()
            .ConfigureServices((context, services) =>
            {
                _ = services
                    .SelectDbProviderServices()
                    .AddDbContextFactory()
                    .AddValneviaDbContexts()
                    .ManageMigrations()
                    .ManageRegistry()
                    .AddMainViewModels()
                    .AddMainUserControls()
                    .AddValneviaUnitOfWorks()
                    .AddValneviaViews()
                    .AddValneviaRepositories()
                    .AddValneviaServices()
                    // Last: it reads the repositories and services above, and its interoperability units of work replace the default ones
                    .SetConfigurationFromAppArgs();
            })
            .Build()
            .SetDrataRaDependencyInjector();
    }

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        await AppHost.StartAsync();
        var mainWindow = AppHost.Services.GetRequiredService<MainWindow>();
        MainWindow = mainWindow;
        // the start-up checks: the network version signs in before its window shows the user, the local one asks over
        // the main window (user agreement, activation, registration and login); neither goes on when refused
        await StartupCheckUtility.InitializeProxyServerAsync();
        if (StartupConfigurationService.IsNetVersion() && !await StartupCheckUtility.DoLoginPageChecksForNetVersionAsync()) return;
        mainWindow.Show();
        if (!StartupConfigurationService.IsNetVersion() && !await StartupCheckUtility.DoLoginPageChecksForLocalVersionAsync()) return;
        StartupCheckUtility.CultureCheck();
        if (!StartupCheckUtility.CheckVersionsCompliance())
        {
            await StartupCheckUtility.CloseTheSoftwareAsync();
            return;
        }
        await StartupCheckUtility.ConnectedSinceThirtyDaysAsync();
        await StartupCheckUtility.DoSendingCheckAsync();
        await StartupCheckUtility.AskForInstantSurveyAsync();
        await StartupCheckUtility.AskForFeedbackAsync();
        await StartupCheckUtility.CommunicateActiveUserAsync();
        await StartupCheckUtility.LoadRemoteConfigurationAsync();
        await StartupCheckUtility.CheckLegacyWspDatabaseImportAsync();
        await StartupCheckUtility.CheckValneviaSpiroDatabaseImportAsync();
        await StartupCheckUtility.AddMartiniPatientAsync();
        StartupCheckUtility.CheckIfDriversAreCorrectlyInstalled();
        _ = StartupCheckUtility.CheckNewValneviaSpiroUpdatesAsync();
        await StartupCheckUtility.SendPendingErrorsAsync();
        StartupCheckUtility.CheckForAdvertisement();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        Task.Run(() => AppHost.StopAsync()).GetAwaiter().GetResult();
        base.OnExit(e);
    }
}
