/*
 * Decides whether a spirometry trial may start and, once a trial ends, completes and saves its
 * session. HandleStartRequest runs the base check and then a chain of gates on the session,
 * patient, settings and connected device. Each failing gate shows a message or popup and returns
 * false. A passing start records PrePostCode and Session and may capture device calibration
 * conditions in CalibrationEnvironmentInfo. HandleEndRequest reads that captured info, so it
 * depends on a successful start having run first; it then saves the trial, recalculates the
 * interpretation and raises UI events.
 */
using SyviVia.Enums;
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;
using MidaVik;
using DrataRa.Enums;
using DrataRa.Exceptions;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.GlobalVariables;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.ArtiQ01.Interfaces;
using DrataRa.ViewModels;
using DrataRa.Views;
using DrataRa.Services.UnitsOfWork;
using AlvaRo;
using System.Threading.Tasks;

namespace DrataRa.Helper.Services
{
    /// <summary>
    /// Represents a Test Navigation Service for Spirometry
    /// </summary>
    /// <seealso cref="TestNavigationService" />
    internal class SpirometryTestNavigationService : TestNavigationService
    {
        #region Constructor

        /// <summary>
        /// a constructor for a TestNavigationService object
        /// </summary>
        public SpirometryTestNavigationService(ISinglePatientUnitOfWork singlePatientUnitOfWork = null, IPatientListUnitOfWork patientUnitOfWork = null)
        {
            // Both units of work may be null. _singlePatientUnitOfWork is read only by the
            // platform gate in HandleStartRequest, and a null value makes that gate fail for the
            // matching device.
            _singlePatientUnitOfWork = singlePatientUnitOfWork;
            _patientUnitOfWork = patientUnitOfWork;
        }

        #endregion

        /// <summary>
        /// Read from the shared main view model on every access, so it reflects whichever device is
        /// connected at that moment and may be null.
        /// </summary>
        public ValneviaDevice ConnectedDevice => MainUserControlViewModel.Instance.ConnectedDevice;

        #region Overrides of TestNavigationService

        #region Fields

        private readonly ISinglePatientUnitOfWork _singlePatientUnitOfWork;
        private readonly IPatientListUnitOfWork _patientUnitOfWork;

        #endregion

        /// <summary>
        /// Gets the trial type codes supported by the device.
        /// </summary>
        protected override TrialTypeCode[] TrialTypeCodes { get; } = { TrialTypeCode.FVC, TrialTypeCode.VC, TrialTypeCode.MVV };
        /// <summary>
        /// Set by HandleStartRequest once the patient checks pass, and read by the later gates in
        /// the same call.
        /// </summary>
        private PrePostTrialCode PrePostCode { get; set; }
        /// <summary>
        /// Captured at the end of a passing HandleStartRequest and consumed by HandleEndRequest.
        /// The platform early-return path leaves it null.
        /// </summary>
        private CalibrationEnvironmentInfo CalibrationEnvironmentInfo { get; set; }

        /// <summary>
        /// Gets a value indicating whether [handle start request].
        /// </summary>
        /// <param name="trialType">Type of the trial.</param>
        /// <param name="session">The session.</param>
        /// <param name="prePostCode">The pre post code.</param>
        /// <returns>
        /// A value indicating whether [handle start request].
        /// </returns>
        protected override async Task<bool> HandleStartRequest(TrialTypeCode trialType, Session session, PrePostTrialCode? prePostCode = null)
        {
            #region Check standard pre-test
            // The base pre-test runs first; if it fails, none of the spirometry checks below run
            // or show anything.
            if (!await base.HandleStartRequest(trialType, session, prePostCode))
            {
                return false;
            }
            #endregion

            // With ArtiQ enabled, a session the ArtiQ service reports as closed cannot take new
            // trials.
            if (VersionUtility.IsArtiqEnabled &&
                DrataRaDependencyInjector.Instance.Resolve<IArtiQ01Service>().IsClosedSession(session.Id))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.ArtiQAlreadyClosedSession);
                return false;
            }
            #region Check patient data

            var currentPatient = SelectedPatientUtility.CurrentSelectedPatient;

            var errorMessage = string.Empty;

            // attention on default age fort calculus
            if (currentPatient.Age < MiscellaneousVariables.MinPatientAgeForSpirometryTest)
            {
                // Not returned yet, so the age error can be combined with the ethnicity and
                // anthropometric errors into one message.
                errorMessage = AppResources1.SpirometryMinPatientAgeError;
            }

            #region Check Ethnics for relation to ATS 2021

            var ethnicForAts2021NotValid = false;

            // Any exception raised while reading the settings or checking the lists is caught here
            // and ends the ethnicity check. Any age error found before it still stands.
            try
            {
                // The ethnicity rules apply only when the AtsStandard setting equals 2.
                if (SettingService.GetSingleInteger(SettingKey.AtsStandard) == 2)
                {
                    // check if relation is to ATS 2021
                    var provider = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Primary_Predicted_Provider);
                    var secondaryProvider = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Secondary_Predicted_Provider);

                    // When both providers are GLI_Race_Neutral, the ethnicity must appear in the
                    // race-neutral list.
                    if (provider == PredictedValuesProvider.GLI_Race_Neutral && secondaryProvider == PredictedValuesProvider.GLI_Race_Neutral
                        && !EnumsLists.EthnicCodeForGliRaceNeutralAts2021ObjectList.Exists(i => i.EnumElement == currentPatient.Ethnicity))
                    {
                        ethnicForAts2021NotValid = true;

                        // Rebuilt rather than appended so the age error is not lost. Example: a
                        // patient under the minimum age with an unlisted ethnicity gets the age
                        // error, a blank line, then the ethnicity error.
                        errorMessage = currentPatient.Age < MiscellaneousVariables.MinPatientAgeForSpirometryTest
                            ? AppResources1.SpirometryMinPatientAgeError + Environment.NewLine + Environment.NewLine + AppResources4.InvalidEthnicGroupForAts2021
                            : AppResources4.InvalidEthnicGroupForAts2021;
                    }

                    // check if relation is to GLI Ats 2021
                    if (provider == PredictedValuesProvider.GLI || provider == PredictedValuesProvider.GLI_Race_Neutral)
                    {
                        // This covers every pairing of GLI and GLI_Race_Neutral. When both are
                        // race-neutral, both checks run and this one writes the same text again.
                        if (secondaryProvider == PredictedValuesProvider.GLI || secondaryProvider == PredictedValuesProvider.GLI_Race_Neutral)
                        {
                            if (!EnumsLists.EthnicCodeForGliAts2021ObjectList.Exists(i => i.EnumElement == currentPatient.Ethnicity))
                            {
                                ethnicForAts2021NotValid = true;

                                errorMessage = currentPatient.Age < MiscellaneousVariables.MinPatientAgeForSpirometryTest
                                    ? AppResources1.SpirometryMinPatientAgeError + Environment.NewLine + Environment.NewLine + AppResources4.InvalidEthnicGroupForAts2021
                                    : AppResources4.InvalidEthnicGroupForAts2021;
                            }
                        }
                    }
                }
            }
            catch { }
            #endregion

            // Any invalid ethnicity, or a weight or height strictly outside its min–max range,
            // sends the user to the patient editor. Values equal to a bound pass.
            if (ethnicForAts2021NotValid ||
                currentPatient.Weight < MiscellaneousVariables.MinPatientWeight || currentPatient.Weight > MiscellaneousVariables.MaxPatientWeight
                || currentPatient.Height < MiscellaneousVariables.MinPatientHeight || currentPatient.Height > MiscellaneousVariables.MaxPatientHeight)
            {
                // A blank line separates the anthropometric error from any earlier error.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage += Environment.NewLine + Environment.NewLine;
                }

                // Opens the patient editor for the session's patient alongside the error message,
                // so the user can correct the data.
                PopupUtility.ShowNewPopup(new PatientUpsertUserControl(session.Patient.Id), PopupType.NEW_PATIENT_POPUP);

                errorMessage += AppResources1.SpirometryAnthropometricValuesError;
            }

            // All patient problems are shown together in a single message box.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(errorMessage);
                return false;
            }
            #endregion

            #region Set default parameters

            // A pre/post code is required from here on; calling .Value on a null nullable throws
            // InvalidOperationException.
            PrePostCode = prePostCode.Value;

            Session = session;

            // Starting a trial marks the session as not deleted.
            Session.Deleted = false;

            // Only the first undeleted spirometry trial is compared. A trial with no device yields
            // null, which never equals a non-null value from the connected device.
            if (Session.GetUndeletedTrials<TrialSpiro>().FirstOrDefault() is { } existingTrial)
            {
                var atsSupported = existingTrial.Device?.AtsStandardSupported;
                // only permit a new test when both the session and the connected device have the same AtsStandardsSupported
                if (atsSupported != MainUserControlViewModel.Instance.ConnectedDevice.Info.AtsStandardSupported)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.ATS21_POST_NOT_SUPPORTED);
                    return false;
                }
            }

            // Defaults to true so that non-post requests skip the check below.
            var isValidPostTest = true;

            // check isValidPostTest
            if (PrePostCode == PrePostTrialCode.Post)
            {
                // trial to be checked
                var currentSessionSpiro = Session as SessionSpiro;

                // True when one of the other two trial types already has a post trial in this
                // session.
                isValidPostTest = trialType switch
                {
                    TrialTypeCode.FVC => currentSessionSpiro.IsPost(TrialTypeCode.VC) || currentSessionSpiro.IsPost(TrialTypeCode.MVV),
                    TrialTypeCode.VC => currentSessionSpiro.IsPost(TrialTypeCode.FVC) || currentSessionSpiro.IsPost(TrialTypeCode.MVV),
                    TrialTypeCode.MVV => currentSessionSpiro.IsPost(TrialTypeCode.FVC) || currentSessionSpiro.IsPost(TrialTypeCode.VC),
                    _ => false,
                };

                // Once another type has a post trial, this type needs a pre trial first. Example:
                // a post FVC is requested, VC already has a post and FVC has no pre, so the start
                // is refused. When no other type has a post, this check is skipped.
                if (isValidPostTest && !currentSessionSpiro.IsPre(trialType))
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.SPIRO_POST_NEED_PRE);
                    return false;
                }
            }
            #endregion
            
            #region [Validate turbine selection]
            // Devices that are not RFID must have a turbine selection saved for the current user.
            // Otherwise the turbine popup opens and the start is refused.
            if (!(ConnectedDevice?.Info.TypeId).IsRfidDevice())
            {
                using var checkSettingsUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<ICheckSettingsUnitOfWork>();
                if (!checkSettingsUnitOfWork.IsSettingIsSavedInDb(SettingKey.Selected_Turbine, UserHelper.SelectedUserID))
                {
                    PopupUtility.ShowNewPopup(new TurbineSelectionPopup(), PopupType.GENERAL_POPUP);
                    return false;
                }
            }
            #endregion

            #region [Validate Cyrinor platform]
            // For this protocol code and device type, the start is allowed only when imported
            // procedure notes name the expected interoperability provider and the version is
            // platinum. That path returns true immediately, skipping every later gate and leaving
            // no calibration info captured.
            if (ConnectedDevice?.Info.CodProt == DeviceCapabilityUtility.CardiolineProtCode
                && ConnectedDevice?.Info.TypeId == DeviceType.EasyWPC)
            {
                if (_singlePatientUnitOfWork != null)
                {
                    if (!string.IsNullOrEmpty(_singlePatientUnitOfWork.ImportProcedureNotes?.InteroperabilityProvider) &&
                        _singlePatientUnitOfWork.ImportProcedureNotes.InteroperabilityProvider == "Cyrinor" &&
                        VersionUtility.IsPlatinumVersion
                    )
                    {
                        CalibrationEnvironmentInfo = null;
                        return true;
                    }
                }

                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.CanOnlyBeUsedWithCyrinorPlatform);
                return false;
            }
            #endregion

            #region Validate turbine type
            // A reusable turbine setting is rejected for devices that support only disposable
            // turbines.
            if (MidaVik.ValneviaDeviceExtensions.OnlySupportsDisposableTurbine(MainUserControlViewModel.Instance.ConnectedDevice) &&
                SettingService.GetSingle<TurbineType>(SettingKey.Selected_Turbine) == TurbineType.Reusable)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.CannotUseReusableTurbineWithThisDevice);

                return false;
            }
            #endregion
            
            #region Validate post with same trial type
            // A post request with no undeleted post trial yet opens the medicine management popup
            // instead of starting. Every undeleted trial is cast to TrialSpiro here.
            if (PrePostCode == PrePostTrialCode.Post && session.GetUndeletedTrials().Count(t => ((TrialSpiro)t).PrePostTrial == PrePostTrialCode.Post) == 0)
            {
                PopupUtility.ShowNewPopup(new MedicineManagementPopup(), PopupType.MEDICINE_MANAGEMENT_POPUP);

                return false;
            }
            #endregion

            #region Validate BCA
            // A bronchial challenge request never starts directly here; every path opens a popup
            // and returns false.
            if (PrePostCode == PrePostTrialCode.BRCH)
            {
                var bcaOrBoths = session.GetUndeletedTrials()?.Cast<TrialSpiro>().Where(t => t.PrePostTrial == PrePostTrialCode.BRCH)
                    .Select(t => new
                    {
                        BcAgentId = t.BcAgent?.Id,
                        DosageMeasureUnitId = t.DosageMeasureUnit?.Id,
                        PrePostCode = t.PrePostTrial,
                        ConcentrationUnitId = t.ConcentrationMeasureUnit?.Id,
                        BcAgent = t.BcAgent
                    }).ToList();

                // A null trial list counts as zero.
                var bcaOrBothsCount = bcaOrBoths?.Count ?? 0;
                if (bcaOrBothsCount == 0)
                {
                    using (IBcAgentUnitOfWork bcAgentUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IBcAgentUnitOfWork>())
                    {
                        // With no prior challenge trials, the agent popup opens preset to the
                        // methacholine id. The unit of work is disposed after the await completes.
                        var methacolineId = await bcAgentUnitOfWork.GetMethacolineIdAsync();
                        PopupUtility.ShowNewPopup(new BcAgentManagementPopup(methacolineId, null, null), PopupType.MEDICINE_MANAGEMENT_POPUP);
                        return false;
                    }
                }
                else
                {
                    // Takes the last trial in list order. Example: two prior challenge trials pass
                    // a count of 2 together with the last trial's agent, dosage unit and
                    // concentration unit.
                    var lastBca = bcaOrBoths.Last();

                    PopupUtility.ShowNewPopup(new DosageManagementPopup(lastBca.BcAgent, bcaOrBothsCount, lastBca.DosageMeasureUnitId, lastBca.ConcentrationUnitId), PopupType.MEDICINE_MANAGEMENT_POPUP);
                    return false;
                }
            }
            #endregion

            // Cleared first so conditions from an earlier start are never reused.
            CalibrationEnvironmentInfo = null;
            // Captured only when the device reports the pressure/temperature/humidity capability
            // and is not of the EasyOne family.
            if (DeviceCapabilityUtility.CheckCapability(DeviceCapability.PressureTemperatureHumidity) && ConnectedDevice?.Info.Family != DeviceFamily.EasyOne)
            {
                CalibrationEnvironmentInfo = MainUserControlViewModel.Instance.ConnectedDevice.GetCurrentCalibrationErrorsAndInfo();
            }
            
            return true;
        }

        /// <summary>
        /// Handles the end request.
        /// </summary>
        /// <param name="trial">The trial.</param>
        protected override async Task HandleEndRequest(Trial trial)
        {
            // The breathing quality indicator stays shown during end processing and is hidden as
            // the method's last step.
            AppEventsNotificationCenter<Enums.DesertEvent>.NotifyEventChanged(Enums.DesertEvent.SHOW_BREATHING_QUALITY_CONTROL, true);

            // The base end handling runs before the spirometry details are filled in.
            await base.HandleEndRequest(trial);

            var sessionSpiro = Session as SessionSpiro;

            // get the prime or default predictedProvider
            sessionSpiro.SpirometryDetails.PrimaryPredictedProvider = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Primary_Predicted_Provider);
            // The current provider settings are written on every trial end, so the session
            // reflects the settings active at that point.
            sessionSpiro.SpirometryDetails.SecondaryPredictedProvider = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Secondary_Predicted_Provider);

            // The capability is checked again, so conditions captured at start are copied only if
            // the capability is still reported.
            if (CalibrationEnvironmentInfo != null &&
                DeviceCapabilityUtility.CheckCapability(DeviceCapability.PressureTemperatureHumidity))
            {
                sessionSpiro.SpirometryDetails.CalibrationTemperature = CalibrationEnvironmentInfo.Temperature;
                sessionSpiro.SpirometryDetails.CalibrationPressure = CalibrationEnvironmentInfo.Pressure;
                sessionSpiro.SpirometryDetails.CalibrationHumidity = CalibrationEnvironmentInfo.Humidity;
            }
            
            // For a trial that is not a TrialSpiro, nothing is saved or recalculated here; only
            // the indicator is hidden.
            var trialSpiro = trial as TrialSpiro;
            if (trialSpiro is not null)
            {
                // For FVC trials with ArtiQ enabled, the HR points request starts now and is
                // awaited later, so it can run alongside the post-step and calibration work.
                Task<CompleteHrPointsEventArgs> getHrPointsTask = null;
                if (VersionUtility.IsArtiqEnabled && trialSpiro.TrialType == TrialTypeCode.FVC)
                {
                    getHrPointsTask = MainUserControlViewModel.Instance.ConnectedDevice.GetHrPoints();
                }

                if (trialSpiro.PrePostTrial == PrePostTrialCode.Post)
                {
                    // reuse the post step of the first post trial

                    var countedTrials = Session.Trials.Cast<TrialSpiro>().
                                    Where(ts => ts.PrePostTrial == PrePostTrialCode.Post).ToList();

                    // Counted over Session.Trials, deleted ones included. With more than one post
                    // trial, the new trial takes the PostStepId of the first one in list order; a
                    // lone post trial keeps its own.
                    if (countedTrials.Count() > 1)
                        trialSpiro.PostStepId = countedTrials.First().PostStepId;

                    // The bronchodilator is loaded once and assigned to every post trial, so they
                    // all share one post step.
                    if (trialSpiro.PostStepId != null)
                    {
                        // get Post Step
                        var bronchodilator = await SpirometryUnitOfWork.GetBronchodilatorAsync(trialSpiro.PostStepId.Value);

                        // set this post step to all post trials
                        countedTrials.ForEach(t => t.PostStep = bronchodilator);
                    }
                }

                if (trial.Device != null)
                {
                    // Starts from the earliest trial's LastCalibrationCheck when that trial is a
                    // TrialSpiro with a value, and from the device's value otherwise.
                    trialSpiro.LastCalibrationCheck = Session.Trials.MinBy(ts => ts.DateAndTime) is TrialSpiro ts
                        ? ts.LastCalibrationCheck ?? trial.Device.LastCalibrationCheck
                        : trial.Device.LastCalibrationCheck;

                    using var calibrationUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<DrataRa.Interfaces.UnitsOfWork.ICalibrationUnitOfWork>();
                    var lastCalibration = await calibrationUnitOfWork.GetPassOrCorrectedCalibrationsByDeviceSerialNumber(trial.Device.SerialNumber);

                    // Picks the latest passing or corrected calibration on or before the session
                    // time. It only moves the date forward. Example: a check on day 1 and a
                    // calibration on day 3 for a session on day 5 gives day 3.
                    if (lastCalibration?.Where(c => c.DateAndTime <= Session.DateAndTime).MaxBy(c => c.DateAndTime) is { } localCalibration)
                    {
                        if (localCalibration.DateAndTime > trialSpiro.LastCalibrationCheck)
                        {
                            trialSpiro.LastCalibrationCheck = localCalibration.DateAndTime;
                        }
                    }
                }

                if (getHrPointsTask is not null)
                {
                    // If the result carries an exception, HrCurvePoints is left unchanged.
                    var result = await getHrPointsTask;
                    if (result.Exception is null)
                    {
                        trialSpiro.HrCurvePoints = result.Points;
                        var value = trialSpiro.HrCurvePointsCompressed;
                    }
                }

                // The flag passed to SaveSession is true only for FVC trials.
                await SaveSession(trial.TrialType == TrialTypeCode.FVC);

                // The interpretation is recalculated after the save, with overrideSessionPredicted
                // set to false.
                await SpirometryUnitOfWork.RecalculateSessionInterpretation(Session.Id, overrideSessionPredicted: false);

                // Tells listeners whether the trial was acceptable and whether it was a post or
                // bronchial challenge trial.
                var eventArgs = new TrialManipulationArgs() 
                {  
                    IsAcceptable = trialSpiro.TrialAcceptability == AcceptabilityStatus.Acceptable,
                    IsPost = trialSpiro.PrePostTrial == PrePostTrialCode.Post,
                    SessionId = Session.Id,
                    IsBroncoChallenge = trialSpiro.PrePostTrial == PrePostTrialCode.BRCH
                };
                
                // The loading indicator is signalled before the trial result is announced.
                AppEventsNotificationCenter<Enums.DesertEvent>.NotifyEventChanged(Enums.DesertEvent.SHOW_LOADING_INDICATOR, null);
                AppEventsNotificationCenter<Enums.DesertEvent>.NotifyEventChanged(Enums.DesertEvent.TRIAL_MANIPULATION_OK, eventArgs);
                AppEventsNotificationCenter<Enums.DesertEvent>.NotifyEventChanged(Enums.DesertEvent.TRIAL_LAST_STATUS_CHANGE, false);
            }

            // Sent on every path that completes, including when the trial is not a TrialSpiro.
            AppEventsNotificationCenter<Enums.DesertEvent>.NotifyEventChanged(Enums.DesertEvent.SHOW_BREATHING_QUALITY_CONTROL, false);
        }
            
        #endregion
    }
}
