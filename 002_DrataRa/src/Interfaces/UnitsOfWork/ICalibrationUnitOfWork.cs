using System.Collections.Generic;
using System.Threading.Tasks;
using SyviVia.Interfaces;
using BradeRio;
using DrataRa.ViewModels.Calibrations;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface ICalibrationUnitOfWork : IBaseDesertUnitOfWork
{
    /// <summary>
    /// Save calibration, for a particular device.
    /// </summary> 
    Task<SyviVia.Model.SaveActionResult> SaveCalibrationAsync(Calibration calibration);

    /// <summary>
    /// Get last calibration from database
    /// </summary>
    Task<Calibration> GetLastCalibration();

    /// <summary>
    /// Get calibrations from database
    /// </summary>
    Task<IEnumerable<CalibrationListItemViewModel>> GetCalibrationsPaged(int page, int quantity, bool isRFIDDeviceFilterActive, string serialRfid);

    /// <summary>
    /// Get all the calibrations marked as Pass or Corrected by device serial number
    /// </summary>
    Task<List<Calibration>> GetPassOrCorrectedCalibrationsByDeviceSerialNumber(string serialNumber);
}
