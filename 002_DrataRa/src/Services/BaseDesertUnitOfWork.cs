/*
 * Base unit of work for the application's Entity Framework data access. Each instance subscribes
 * itself to the application-closing event when constructed, and on that event it clears the
 * context's change tracker. The soft-delete overloads load entities by id, stamp them with the
 * current user as remover, and then hand them to the inherited soft delete. GetDevice swaps a
 * device description for a stored row when one matches by id, or by type, serial number and
 * firmware version.
 */
using SyviVia.Implementations.UnitOfWork;
using SyviVia.Interfaces.Repositories;
using SyviVia;
using BradeRio;
using DrataRa.Enums;
using SyviVia.Model;

namespace DrataRa.Services
{
    public abstract class BaseDesertUnitOfWork : EntityFrameworkUnitOfWork, IApplicationEventResponder<DesertEvent>
    {
        protected BaseDesertUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.APP_CLOSING, this);
        }

        /// <summary>
        /// Read from UserHelper on every access, so a deletion records whichever user is selected
        /// at the moment of the call.
        /// </summary>
        protected static int CurrentUserId => UserHelper.SelectedUserID;

        public async Task<SaveActionResult> SoftDelete<M>(int modelId, bool writeLog = true) where M : BaseModel
        {
            var model = await GetById<M>(modelId);
            model.RemoverId = CurrentUserId;
            return await base.SoftDelete(model, writeLog);
        }

        public virtual async Task<SaveActionResult> SoftDelete<M>(IEnumerable<int> modelIds, bool writeLog = true) where M : BaseModel
        {
            // All ids are fetched in one call, and every returned model gets the same remover
            // before the batch is passed on.
            var models = await GetMultipleById<M>(modelIds.ToArray());
            foreach (var model in models)
                model.RemoverId = CurrentUserId;
            return await base.SoftDelete(models, writeLog);
        }


        public void InvalidateEntity<M>(M model) where M : BaseModel
        {
            // Reload rereads the row from the database and overwrites any unsaved in-memory
            // changes on this entity.
            dbContext.Entry(model).Reload();
        }

        protected DeviceInfo GetDevice(DeviceInfo currentDevice)
        {
            // A null input is returned unchanged, so callers can pass an optional device straight
            // through.
            if (currentDevice is null)
                return currentDevice;

            if (currentDevice.Id > 0)
                return Set<DeviceInfo>().FirstOrDefault(i => i.Id == currentDevice.Id) ?? currentDevice;

            // Type ids are compared as integers, and all three fields must match exactly for a
            // stored row to be reused.
            var device = Set<DeviceInfo>().FirstOrDefault(x => (int)x.TypeId == (int)currentDevice.TypeId &&
                x.SerialNumber == currentDevice.SerialNumber &&
                x.FirmwareVersion == currentDevice.FirmwareVersion);

            if (device == null)
                return currentDevice;

            // Only the calibration check time is copied from the input. For example, an input with
            // Id 0 and a matching serial and firmware returns the stored row carrying the input's
            // newer check time.
            device.LastCalibrationCheck = currentDevice.LastCalibrationCheck;
            return device;
        }

        /// <summary>
        /// Events other than application closing are ignored, and the parameter is never read.
        /// </summary>
        public void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            if (appEvent == DesertEvent.APP_CLOSING)
            {
                // NOTA PER I POSTERI: altrimenti viene mantenuta la cache di ef
                dbContext.ChangeTracker.Clear();
            }
        }
    }
}
