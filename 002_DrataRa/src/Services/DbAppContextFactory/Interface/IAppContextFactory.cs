/*
 * Supplies the application database context or a local one, and tests a MySQL connection string.
 */
using SyviVia;
using DrataRa.Models.Startup;

namespace DrataRa.Services.DbAppContextFactory.Interface;

public interface IAppContextFactory{
    ValneviaDbContext GetAppContext();
    bool TestMySqlConnectionString(StartupConfiguration? startupConfiguration = null);
    ValneviaDbContext GetLocalDbContext();
}
