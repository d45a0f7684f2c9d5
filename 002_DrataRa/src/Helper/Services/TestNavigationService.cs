/*
 * Base for navigation services that check whether a test may start, attach finished trials to the
 * current session and save it. Static entry points route by trial type to one cached instance per
 * family: spirometry (FVC, MVV, VC) or oximetry, each resolved from the dependency injector.
 * HandleStartRequest rejects a start for several reasons: no selected patient, no connected or
 * ready device, a disallowed model or serial number, missing capability, or a BRCH trial already
 * in the session. HandleEndRequest fills defaults into a new session and appends the trial.
 * SaveSession and CreateNewSession choose the spirometry or oximetry variant from a flag that is
 * set when the instance is created.
 */
using SyviVia.Enums;
using BradeRio;
using MidaVik;
using ValneviaWpfUtilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helper;
using DrataRa.Helper.Services;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels;
using DrataRa.Views;

namespace DrataRa.Helper.Services
{
    internal abstract class TestNavigationService
    {
        /// <summary>
        /// GetInstance matches a requested trial type against this list to find the cached
        /// instance.
        /// </summary>
        protected abstract TrialTypeCode[] TrialTypeCodes { get; }

        /// <summary>
        /// Shared by all subclasses and never cleared, so each family's instance and its Session
        /// live for the rest of the process.
        /// </summary>
        private static List<TestNavigationService> Instances { get; } = new List<TestNavigationService>();

        /// <summary>
        /// Both units of work are obtained when an instance is constructed; the setters allow
        /// replacing them.
        /// </summary>
        public ISpirometryUnitOfWork SpirometryUnitOfWork { get; set; } = SpirometryUnitOfWorkInstanceManager.Instance;

        public IOximetryUnitOfWork OximetryUnitOfWork { get; set; } = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>();
        /// <summary>
        /// Session being recorded
        /// </summary>
        /// <remarks>
        /// If session id is lower than 1, it's a new session.
        /// </remarks>
        public Session Session { get; set; }

        /// <summary>
        /// Set only in GetInstance right after resolving, and it decides the branch in SaveSession
        /// and CreateNewSession.
        /// </summary>
        private bool IsSpirometry { get; set; }

        #region Common methods for both services

        /// <summary>
        /// Handle test start request
        /// </summary>
        /// <param name="trialType">Trial type</param>
        /// <param name="session">Current session</param>
        /// <param name="prePost">Pre post code</param>
        /// <returns>True if resources handled</returns>
        internal static Task<bool> HandleTestStartRequest(TrialTypeCode trialType, Session session, PrePostTrialCode? prePost)
            => GetInstance(trialType).HandleStartRequest(trialType, session, prePost);

        internal static Task HandleEndTestRequest(TrialTypeCode trialType, Trial trial)
            => GetInstance(trialType).HandleEndRequest(trial);

        private static TestNavigationService GetInstance(TrialTypeCode trialType)
        {
            // SingleOrDefault throws if two cached instances claim the same trial type.
            var instance = Instances.SingleOrDefault((i) => i.TrialTypeCodes.Contains(trialType));
            if (instance == null)
            {
                // Only FVC, MVV, VC and Oximetry have a mapping here.
                switch (trialType)
                {
                    case TrialTypeCode.FVC:
                    case TrialTypeCode.MVV:
                    case TrialTypeCode.VC:
                        instance = DrataRaDependencyInjector.Instance.Resolve<SpirometryTestNavigationService>();
                        instance.IsSpirometry = true;
                        break;
                    case TrialTypeCode.Oximetry:
                        instance = DrataRaDependencyInjector.Instance.Resolve<OximetryTestNavigationService>();
                        instance.IsSpirometry = false;
                        break;
                }
                // Caching the instance makes later start and end requests for the same family
                // share one Session.
                Instances.Add(instance);
            }
            return instance;
        }

        protected virtual Task<bool> HandleStartRequest(TrialTypeCode trialType, Session session, PrePostTrialCode? prePostCode = null)
        {
            // The checks run in order and the first failure returns false. A missing patient fails
            // silently, while the later checks show an error message.
            if (SelectedPatientUtility.CurrentSelectedPatient == null)
            {
                return Task.FromResult(false);
            }
            else if (!MainUserControlViewModel.Instance.IsDeviceConnected || MainUserControlViewModel.Instance.ConnectedDevice == null)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.DeviceNotConnected);
                return Task.FromResult(false);
            }
            else if (!MainUserControlViewModel.Instance.ConnectedDevice.IsDeviceReady())
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.BleDeviceNotReady);
                return Task.FromResult(false);
            }
            else if (MainUserControlViewModel.Instance.ConnectedDevice.Info.TypeId == DeviceType.MIRSPIRO)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.BasicSpiroDevice);
                return Task.FromResult(false);
            }
            else if (!CustomizationService.Instance.IsDeviceSerialNumberAllowed((int?)MainUserControlViewModel.Instance.ConnectedDevice?.Info?.Pid, MainUserControlViewModel.Instance.ConnectedDevice?.Info?.SerialNumber ?? "000000"))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.DeviceNotAllowedWithCurrentVersion);
                return Task.FromResult(false);
            }

            //Check Capability
            if (!DeviceCapabilityUtility.CheckCapability(trialType.GetRealTimeTestCapability(), true))
            {
                return Task.FromResult(false);
            }

            // FVC and oximetry skip this check, so only MVV and VC are refused once the session
            // holds an undeleted BRCH trial.
            switch (trialType)
            {
                case TrialTypeCode.FVC:
                case TrialTypeCode.Oximetry:
                    break;
                default:
                    //Check validity with Pre / Post
                    if (session.GetUndeletedTrials<TrialSpiro>().Any(t => t.PrePostTrial == PrePostTrialCode.BRCH))//meaning Final Result
                    {
                        ValneviaMessageBox.Instance.ShowWarningMessage(AppResources4.NoTestAllowedWithBcDone);
                        return Task.FromResult(false);
                    }
                    break;
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Task.Run unwraps the async lambda, so awaiting this covers the whole body, which runs on
        /// the thread pool.
        /// </summary>
        protected virtual async Task HandleEndRequest(Trial trial) => await Task.Run(async () =>
        {
            //Origin of Trial Set to Valnevia Spiro
            trial.TrialOrigin = new TrialOrigin()
            {
                OriginType = OriginType.RealTimeTest
            };

            //Set Additional Session data if needed
            if (Session.Id < 1)//compare to 0 is here because for create it could be 0 or -1  -> negative value means a previously created pre-Bodymetry session
            {
                // Defaults are applied only to sessions not yet stored (Id below 1). Pressure and
                // position come from the patient's last session of the same kind, and names and
                // signatures come from the current user.
                using var sessionUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
                // A selected patient is required here; the ! only silences the compiler and adds
                // no check at run time.
                var lastSession = await sessionUnitOfWork.GetLastSessionAsync(SelectedPatientUtility.CurrentSelectedPatient!.Id, trial is TrialSpiro ? SessionType.Spirometry : SessionType.Oximetry, false);
                if (lastSession != null)
                {
                    Session.BarometricPressureMmhg = lastSession.BarometricPressureMmhg;
                    // PatientDetails must already exist on the new session. Position falls back to
                    // Sitting when the last session has none.
                    Session.PatientDetails!.Position = lastSession.PatientDetails?.Position ?? PatientPosition.Sitting;
                }

                Session.Doctor = UserService.Instance.GetValue(SettingKey.Default_MedicalDoctor, false);
                Session.Technician = UserService.Instance.GetValue(SettingKey.Default_Technician, false);

                if (UserService.Instance.User != null)
                {
                    var userId = UserService.Instance.User.Id;
                    // Each signature id stays null when the user has no current signature for that
                    // role.
                    var signatureUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISignatureUnitOfWork>();
                    var doctorSignature = await signatureUnitOfWork.GetCurrentSignatureByUserIdAsync(userId, SignatureTarget.Doctor);
                    var technicianSignature = await signatureUnitOfWork.GetCurrentSignatureByUserIdAsync(userId, SignatureTarget.Technician);

                    Session.DoctorSignatureId = doctorSignature?.Id;
                    Session.TechnicianSignatureId = technicianSignature?.Id;
                }
            }

            //Add a trial on a session
            Session.Trials.Add(trial);
            // The session date follows the first trial in the list, so adding later trials does
            // not move it.
            Session.DateAndTime = Session.Trials[0].DateAndTime;
        });

        protected virtual async Task SaveSession(bool showManeuverErrors)
        {
            // Spirometry goes through the generic SaveEntity, while oximetry uses a call that
            // saves a new session.
            if (IsSpirometry)
            {
                await SpirometryUnitOfWork.SaveEntity(Session);
            }
            else
            {
                await OximetryUnitOfWork.SaveNewSession(Session);
            }
        }

        protected void CreateNewSession(Patient patient)
        {
            // Replaces any previous Session with an empty one of the flagged kind, then links the
            // patient and copies its details into the session.
            if (IsSpirometry)
            {
                Session = new SessionSpiro();
            }
            else
            {
                Session = new SessionOxi();
            }
            Session.Patient = patient;
            Session.FillSessionInfoFromPatient();
        }
        #endregion

    }
}
