/*
 * Reads the last PIN used for a device serial number and saves a new PIN against the device info.
 */
using SyviVia.Interfaces;
using SyviVia.Model;
using BradeRio;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork
{
    public interface IDeviceInfoUnitOfWork : IBaseDesertUnitOfWork
    {
        Task<string> GetLastUsedPin(string deviceSerialNumber);
        Task<SaveActionResult> SaveLastPinUsed(DeviceInfo deviceInfo, string pin);
    }
}
