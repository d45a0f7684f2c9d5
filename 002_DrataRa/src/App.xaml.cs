/*
 * Start of the main program: builds the dependency-injection host (database selection with the licence checks, migrations,
 * URL protocol, view models, units of work, services, then the configuration the command-line arguments ask for),
 * publishes its provider through DrataRaDependencyInjector, sets the log paths and shows the main window.
 */
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using DrataRa.Extensions;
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
        mainWindow.Show();
    }

    protected override async void OnExit(ExitEventArgs e)
    {
        await AppHost.StopAsync();
        base.OnExit(e);
    }
}
