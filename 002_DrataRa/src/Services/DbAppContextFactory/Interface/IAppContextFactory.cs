using SyviVia;
using DrataRa.Models.Starutp;

namespace DrataRa.Services.DbAppContextFactory.Interface;

public interface IAppContextFactory{
    ValneviaDbContext GetAppContext();
    bool TestMySqlConnectionString(StartupConfiguration? startupConfiguration = null);
    ValneviaDbContext GetLocalDbContext();
}
