/*
 * Finds stored device records and keeps the last PIN entered for each device serial number in
 * encrypted form. Saving writes the encrypted PIN onto the newest undeleted record with that
 * serial, or onto the passed record if none exists. Reading decrypts the PIN from the newest
 * record that holds one.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia.Interfaces.UnitOfWork;
using SyviVia.Model;
using BradeRio;
using ValneviaSecurity;


namespace SyviVia.UnitsOfWork.DataTypes;

public class DeviceInfoUnitOfWork : EntityFrameworkUnitOfWork, IDeviceInfoUnitOfWork
{
    public DeviceInfoUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) :
        base(dbContext, logEntryRepository)
    {
    }

    #region IDeviceInfoUnitOfWork implementations

    public Task<DeviceInfo> FindDevice(DeviceType typeId, string serialNumber, string firmwareVersion)
    {
        // Runs FindSameDevice synchronously and wraps its result in a completed task.
        return Task.FromResult(
            DeviceInfoUtility.FindSameDevice(this.GetUndeleted<DeviceInfo>(), typeId, serialNumber,
                firmwareVersion));
    }

    public async Task<string> GetLastUsedPin(string deviceSerialNumber)
    {
        // Records without a PIN are skipped, so an older record's PIN is returned when the newest
        // record has none.
        var latestDeviceInfo = await this.GetUndeleted<DeviceInfo>().OrderBy(d => d.CreationDate).Where(
            d => d.SerialNumber == deviceSerialNumber && d.LastPinEntered != null).LastOrDefaultAsync();

        if (latestDeviceInfo != null)
        {
            // A stored value that fails to decrypt yields null, the same as having no stored PIN.
            try
            {
                return ValneviaEncrypter.Decrypt(latestDeviceInfo.LastPinEntered, "ENCRYPTION_PASSWORD_PLACEHOLDER");
            }
            catch
            {
            }
        }

        return null;
    }

    public Task<SaveActionResult> SaveLastPinUsed(DeviceInfo deviceInfo, string pin)
    {
        // A null or empty pin skips encryption and is stored as given.
        if (!string.IsNullOrEmpty(pin))
        {
            pin = ValneviaEncrypter.Encrypt(pin, "ENCRYPTION_PASSWORD_PLACEHOLDER");
        }

        var savedDeviceInfo = this.GetUndeleted<DeviceInfo>().OrderBy(d => d.CreationDate)
            .Where(d => d.SerialNumber == deviceInfo.SerialNumber).LastOrDefault();

        if (savedDeviceInfo == null)
        {
            savedDeviceInfo = deviceInfo;
        }

        savedDeviceInfo.LastPinEntered = pin;

        return this.SaveEntity(savedDeviceInfo);
    }

    #endregion
}
