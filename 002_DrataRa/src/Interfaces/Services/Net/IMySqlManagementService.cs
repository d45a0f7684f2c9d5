/*
 * Sets the MySQL connection from a startup configuration and dumps an encrypted database.
 */
using System.Threading.Tasks;
using DrataRa.Models.Startup;

namespace DrataRa.Interfaces.Services.Net;

public interface IMySqlManagementService
{
    Task DumpAndEncryptDatabase(string selectedFilePath);

    void SetConnection(StartupConfiguration configuration);
}
