/*
 * Reads and saves calibration records. SaveCalibrationAsync treats a calibration whose DateAndTime
 * is already stored as an update of five fields; a new one gets the selected user as creator and a
 * resolved device, and when the connected device reports an RFID serial, a CalibrationTurbine row
 * linking that serial to the new calibration id is saved after it. The reads return the latest
 * calibration, a newest-first page optionally limited to RFID-linked calibrations, and the passed
 * or corrected calibrations of one device.
 */
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using MidaVik;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Calibrations;

namespace DrataRa.Services.UnitsOfWork
{
    public class CalibrationUnitOfWork : BaseDesertUnitOfWork, ICalibrationUnitOfWork
    {
        public CalibrationUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
        }

        public Task<Calibration> GetLastCalibration()
        {
            // Latest by CreationDate, not by DateAndTime; null when no calibration exists.
            return Set<Calibration>().AsNoTracking().OrderByDescending(c => c.CreationDate).FirstOrDefaultAsync();
        }

        public async Task<SaveActionResult> SaveCalibrationAsync(Calibration calibration)
        {
            // DateAndTime alone decides whether this is an insert or an update.
            var existingCalibration = await Set<Calibration>().FirstOrDefaultAsync(c => c.DateAndTime == calibration.DateAndTime);

            if (existingCalibration == null) // Insert new calibration
            {
                calibration.CreatorId = UserHelper.SelectedUserID;
                calibration.Device = GetDevice(calibration.Device);

                #region Calibrates RFID Implementation
                // Calibration & devices: Save CalibrationTurbine

                var device = MainUserControlViewModel.Instance.ConnectedDevice;
                // The null-conditional call lets a missing device skip the RFID path instead of
                // throwing.
                var rfid = device?.GetRfidData();

                if (device != null && rfid != null && !string.IsNullOrEmpty(rfid.SerialNumber))
                {
                    var saveAction = await SaveEntity(calibration, false, LogAction.CALIBRATION_CHECK_DONE);

                    // The turbine row needs the generated Id, so the calibration is saved first;
                    // if that save fails or leaves Id at zero, a failure result is returned and no
                    // turbine row is written. On success the caller gets the result of the turbine
                    // save.
                    if (saveAction.IsSuccessful && calibration.Id > 0)
                    {
                        var calibrationTurbine = new CalibrationTurbine()
                        {
                            CalibrationId = calibration.Id,
                            SerialRFID = rfid.SerialNumber
                        };

                        return await SaveEntity(calibrationTurbine, false, LogAction.CALIBRATION_CHECK_DONE);
                    }
                    else
                        return new SaveActionResult(new System.Exception("Failed to save Calibration entity."));
                }
                else
                    return await SaveEntity(calibration, false, LogAction.CALIBRATION_CHECK_DONE); // Save anyway
                #endregion Calibrates RFID Implementation
            }
            else
            {
                // Only these five fields change; device, creator and any RFID link stay as first
                // saved.
                existingCalibration.Technician = calibration.Technician;
                existingCalibration.Outcome = calibration.Outcome;
                existingCalibration.BarometricPressureMmhg = calibration.BarometricPressureMmhg;
                existingCalibration.TempCelsius = calibration.TempCelsius;
                existingCalibration.Humidity = calibration.Humidity;

                return await SaveEntity(existingCalibration, false, LogAction.CALIBRATION_CHECK_DONE);
            }
        }

        public async Task<IEnumerable<CalibrationListItemViewModel>> GetCalibrationsPaged(int page, int quantity, bool isRFIDDeviceFilterActive, string serialRfid)
        {
            // Calibration & devices: serialRFID parameter used for filtering.
            IQueryable<Calibration> q = Set<Calibration>().OrderByDescending(c => c.DateAndTime);

            if (isRFIDDeviceFilterActive)
            {
                // Keeps only calibrations with a linked turbine; a non-blank serial narrows them
                // to that serial.
                q = q.Include(c => c.CalibrationTurbine).Where(c => c.CalibrationTurbine != null);

                if (!string.IsNullOrWhiteSpace(serialRfid))
                    q = q.Where(c => c.CalibrationTurbine != null && c.CalibrationTurbine.SerialRFID == serialRfid);
            }

            // Paging is zero-based and runs in the database after the newest-first ordering; view
            // models are built in memory.
            return (await q.Skip(page * quantity).Take(quantity).ToListAsync()).Select(c => new CalibrationListItemViewModel(c));
        }

        public Task<List<Calibration>> GetPassOrCorrectedCalibrationsByDeviceSerialNumber(string serialNumber)
        {
            // Outcomes other than Pass or Corrected are left out.
            return Set<Calibration>().AsNoTracking().Where(c => c.Device.SerialNumber.Equals(serialNumber) && (c.Outcome == CalibrationOutcome.Pass || c.Outcome == CalibrationOutcome.Corrected)).ToListAsync();
        }
    }
}
