/*
 * Prepares a patient, session or trial graph before it is saved. Rows already in the database end
 * up linked only by foreign key or by entities loaded from the context, and equal unsaved devices
 * and post steps share one instance. SanitizeSession and SanitizePatient call each other with the
 * flag set to false, so one pass goes at most from patient to sessions or from session to patient.
 * Devices and post steps are read once per instance and then kept in memory.
 */
using BradeRio;

namespace SyviVia.UnitsOfWork
{
    internal class SanitizerUnitOfWork : IDisposable
    {
        private readonly ValneviaDbContext _dbContext;
        internal SanitizerUnitOfWork(ValneviaDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        List<PostStep>? _postSteps;

        /// <summary>
        /// Loads the whole PostStep table on first access and keeps that list; steps SanitizeTrial
        /// adds stay only in this list.
        /// </summary>
        List<PostStep> PostSteps => _postSteps ?? (_postSteps = _dbContext.Set<PostStep>().ToList());

        List<DeviceInfo>? _devices;

        /// <summary>
        /// Cached the same way; GetDevice appends unsaved devices so later trials in the same pass
        /// match them.
        /// </summary>
        List<DeviceInfo> Devices => _devices ?? (_devices = _dbContext.Set<DeviceInfo>().ToList());
        
        internal void SanitizeSession(Session session, bool shouldSanitizePatient)
        {
            if (shouldSanitizePatient && session.Patient != null)
            {
                SanitizePatient(session.Patient, false);
            }
            //Set the patient to null only if it is performed and does contains an Id in the database. 
            if (session.Patient != null && session.PatientId.HasValue)
            {
                if (session.PatientId.Value > 0)
                {
                    session.Patient = null;
                }
            }
            // Manejo de List<Trial> Trials
            var sessionTrials = session.Trials.ToList();
            // Iterates a copy so null entries can be removed from session.Trials without changing
            // the collection being enumerated.
            foreach (var trial in sessionTrials)
            {
                if (trial == null)
                {
                    session.Trials!.Remove(trial!);
                    continue;
                }
                SanitizeTrial(trial!);
                // Trials with a positive Id are marked for update; new ones are left to the
                // caller's save.
                if (trial.Id > 0)
                {
                    _dbContext.Update(trial);
                }
            }
        }

        internal void SanitizePatient(Patient patient, bool shouldSanitizeSessions)
        {
            // Stages deletion of every join row stored for this patient's Id; the rows on the
            // patient object are re-pointed below.
            var patientGroups = _dbContext.Set<PatientGroup>()
                .Where(pg => pg.PatientId == patient.Id);
            foreach (var rm in patientGroups)
            {
                _dbContext.Remove(rm);
            }

            var patientRiskFactors = _dbContext.Set<PatientRiskFactor>()
                .Where(prf => prf.PatientId == patient.Id);
            foreach (var rm in patientRiskFactors)
            {
                _dbContext.Remove(rm);
            }
            // Copies the key from a Group navigation that has one, then swaps in the Group loaded
            // from the context. Example: Group.Id 7 with GroupId 0 becomes GroupId 7 with the
            // loaded Group 7; Single throws if no such Group exists. Risk factors follow the same
            // steps.
            foreach (var patientGroup in patient.PatientGroup.ToList())
            {
                if (patientGroup.Group != null && patientGroup.Group.Id > 0)
                {
                    patientGroup.GroupId = patientGroup.Group.Id;
                }
                if (patientGroup.GroupId > 0)
                {
                    patientGroup.Group = _dbContext.Set<Group>().Single(g => g.Id == patientGroup.GroupId);
                }
            }
            foreach (var patientRiskFactor in patient.PatientRiskFactor.ToList())
            {
                if (patientRiskFactor.RiskFactor != null && patientRiskFactor.RiskFactor.Id > 0)
                {
                    patientRiskFactor.RiskFactorId = patientRiskFactor.RiskFactor.Id;
                }
                if (patientRiskFactor.RiskFactorId > 0)
                {
                    patientRiskFactor.RiskFactor = _dbContext.Set<RiskFactor>().Single(g => g.Id == patientRiskFactor.RiskFactorId);
                }
            }
            if (shouldSanitizeSessions)
            {
                foreach (var patientSession in patient.Sessions)
                {
                    SanitizeSession(patientSession, false);
                }
            }
        }

        internal void SanitizeTrial(Trial trial)
        {
            // Manejo de DeviceInfo Device
            var (currentDevice, currentDeviceId) = GetDevice(trial.Device, trial.DeviceId);

            trial.Device = currentDevice;
            trial.DeviceId = currentDeviceId;

            if (trial is TrialSpiro trialSpiro)
            {
                //PostStep
                if (string.IsNullOrEmpty(trialSpiro.PostStep?.Description))
                {
                    trialSpiro.PostStep = null;
                    return;
                }
                // A stored or earlier step with the same description and step number replaces the
                // incoming one; an unmatched step is cached so later trials reuse it.
                var postStep = PostSteps.FirstOrDefault(ps => ps.Description == trialSpiro.PostStep.Description
                    && ps.StepNumber == trialSpiro.PostStep.StepNumber);
                if (postStep != null)
                {
                    trialSpiro.PostStep = postStep;
                    return;
                }
                PostSteps.Add(trialSpiro.PostStep);
            }
        }

        /// <summary>
        /// Null device: input returned unchanged. Positive Id: (null, Id). Otherwise the cache is
        /// searched with DeviceInfoUtility.FindSameDevice. No match adds this device to the cache
        /// and returns it. A saved match gives (null, its Id), and an unsaved match gives (match,
        /// null), so trials share it.
        /// </summary>
        private (DeviceInfo? currentDevice, int? currentDeviceId) GetDevice(DeviceInfo? currentDevice, int? currentDeviceId)
        {
            if (currentDevice == null)
            {
                return (currentDevice, currentDeviceId);
            }
            if (currentDevice.Id > 0)
            {
                return (null, currentDevice.Id);
            }
            var device = DeviceInfoUtility.FindSameDevice(Devices, currentDevice);
            if (device == null)
            {
                Devices.Add(currentDevice);
                return (currentDevice, currentDeviceId);
            }
            else
            {
                if (device.Id > 0)
                {
                    return (null, device.Id);
                }
                return (device, null);
            }
        }

        public void Dispose()
        {

        }
    }
}
