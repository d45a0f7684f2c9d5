/*
 * Finds a device by type, serial number and firmware, and keeps each device's last-used PIN.
 */
using SyviVia.Model;
using BradeRio;
using System.Threading.Tasks;

namespace SyviVia.Interfaces.UnitOfWork;

public interface IDeviceInfoUnitOfWork : IUnitOfWork
{
    Task<DeviceInfo> FindDevice(DeviceType typeId, string serialNumber, string firmwareVersion);

    /// <summary>
    /// Looks up by serial number alone, while saving takes a whole DeviceInfo.
    /// </summary>
    Task<string> GetLastUsedPin(string deviceSerialNumber);

    Task<SaveActionResult> SaveLastPinUsed(DeviceInfo deviceInfo, string pin);
}
