/*
 * Stores and reads back the last PIN entered on a device, kept encrypted on DeviceInfo records
 * found by serial number. When several undeleted records share a serial number, both methods pick
 * the one with the latest CreationDate. Encryption and decryption both go through
 * ValneviaEncrypter with the same key field.
 */
using Microsoft.EntityFrameworkCore;
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using ValneviaSecurity;

namespace DrataRa.Services.UnitsOfWork
{
    public class DeviceInfoUnitOfWork : BaseDesertUnitOfWork, IDeviceInfoUnitOfWork
    {
        #region Private members

        /// <summary>
        /// The same key is passed to both Encrypt and Decrypt, so PINs saved under one value can
        /// only be read back with that value.
        /// </summary>
        private readonly string key = "KEY_PLACEHOLDER####IV_PLACEHOLDER";

        #endregion

        #region Ctor

        public DeviceInfoUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Only records with a non-null LastPinEntered are considered, and the newest by
        /// CreationDate wins. Returns null when no record matches or when decryption throws.
        /// </summary>
        public async Task<string> GetLastUsedPin(string deviceSerialNumber)
        {
            DeviceInfo? lastDeviceUsed = await this.GetUndeleted<DeviceInfo>()
                .AsNoTracking()
                .OrderBy(d => d.CreationDate)
                .Where(d => d.SerialNumber == deviceSerialNumber && d.LastPinEntered != null)
                .LastOrDefaultAsync().ConfigureAwait(true);

            if (lastDeviceUsed is not null)
            {
                try
                {
                    return ValneviaEncrypter.Decrypt(lastDeviceUsed.LastPinEntered, key);
                }
                catch
                {
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// A null or empty pin is stored as it is, without encryption. The lookup is tracked, so an
        /// existing record is updated in place. When no record with the serial number exists, the
        /// passed-in instance receives the pin and is saved.
        /// </summary>
        public Task<SaveActionResult> SaveLastPinUsed(DeviceInfo deviceInfo, string pin)
        {
            if (!string.IsNullOrEmpty(pin))
            {
                pin = ValneviaEncrypter.Encrypt(pin, key);
            }

            DeviceInfo? deviceInfoFound = this.GetUndeleted<DeviceInfo>()
                .OrderBy(d => d.CreationDate)
                .Where(d => d.SerialNumber == deviceInfo.SerialNumber)
                .LastOrDefault();

            deviceInfoFound ??= deviceInfo;

            deviceInfoFound.LastPinEntered = pin;

            return this.SaveEntity(deviceInfoFound);
        }

        #endregion

    }
}
