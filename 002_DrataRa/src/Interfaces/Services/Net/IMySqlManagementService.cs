using System.Threading.Tasks;
using DrataRa.Models.Starutp;

namespace DrataRa.Interfaces.Services.Net;

public interface IMySqlManagementService
{
    Task DumpAndEncryptDatabase(string selectedFilePath);

    void SetConnection(StartupConfiguration configuration);
}
