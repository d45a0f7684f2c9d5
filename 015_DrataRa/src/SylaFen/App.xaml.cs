/*
 * Builds the dependency-injection host when the application is constructed, then publishes its
 * service provider through a static injector and closes the application when the main window
 * closes. The host is stopped on exit.
 */
using Microsoft.Extensions.Hosting;
using System.Windows;
using DrataRa;
using DrataRa.Extensions;
using SeltaVel;
using ValneviaUtilities;

namespace SylaFen;

public partial class App : Application {
    private static global::Microsoft.Extensions.Hosting.IHost AppHost { get; set; }
    public App() {
        AppHost = null;

        string[] cmdArgs = Environment.GetCommandLineArgs();
        // Index 0 is the executable path, so this requires exactly one argument, matching "/I"
        // case-sensitively; for example "/i" or "/I extra" triggers shutdown.
        if (cmdArgs.Length != 2 || !cmdArgs[1].Equals("/I")) {
            System.Windows.Application.Current.Shutdown();
            return;
        }

        AppHost = Host.CreateDefaultBuilder()
            .ConfigureServices((context, services) => {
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
                ;
            })
            .Build();

        // Must follow Build, because the provider only exists afterwards; code that resolves
        // services through DrataRaDependencyInjector relies on this.
        DrataRaDependencyInjector.Instance.SetServiceProvider(AppHost.Services);

        ShutdownMode = ShutdownMode.OnMainWindowClose;
        ValneviaLogger.ErrorLogFilePath = ValneviaFilePaths.ValneviaSpiroErrorLogFolder;
        ValneviaLogger.DebugLogFilePath = ValneviaFilePaths.ValneviaSpiroDebugLogFolder;
    }
    

    protected override void OnExit(ExitEventArgs e) {
        // Stops the host before the base exit handling runs.
        if (AppHost != null) {
            Task.Run(() => AppHost.StopAsync()).GetAwaiter().GetResult();
        }
        base.OnExit(e);
    }
}
