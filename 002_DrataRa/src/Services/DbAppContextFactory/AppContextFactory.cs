// The program's database context: the MySQL one of the network version when the start chose it, else the local SQLite one.
using Microsoft.EntityFrameworkCore;
using SyviVia;
using DrataRa.Models.Startup;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Services.Startup;
using DrataRaMySql.DbContexts;
using PelnoRia.DbContexts;

namespace DrataRa.Services.DbAppContextFactory;

public class AppContextFactory : IAppContextFactory
{
    public ValneviaDbContext GetAppContext()
    {
        // IsNetVersion reads the configuration given to SetStartupConfiguration. Before one is
        // set, it is false, so the local SQLite context is used.
        if (!StartupConfigurationService.IsNetVersion())
        {
            return GetLocalDbContext();
        }
        var connectionString = StartupConfigurationService.GetMySqlConnectionString();
        // ServerVersion.AutoDetect opens a connection to read the server version, so an
        // unreachable server fails here, before any query runs.
        var options = new DbContextOptionsBuilder<ValneviaDbContext>()
            .UseMySql(connectionString, ServerVersion.AutoDetect(connectionString))
            .Options;
        // A new context on every call; the caller disposes it, as SendSessionById does with await
        // using.
        return new DrataRaMySqlDbContext(options);
    }

    public bool TestMySqlConnectionString(StartupConfiguration? startupConfiguration = null)
    {
        // Opens a real connection. With no argument, it tests the configuration in force.
        return StartupConfigurationService.IsMySqlConnectionStringValid(startupConfiguration);
    }

    public ValneviaDbContext GetLocalDbContext()
    {
        return new PelnoRiaDbContext();
    }
}
