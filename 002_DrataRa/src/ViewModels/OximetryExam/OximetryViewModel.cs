/*
 * Backs the oximetry exam screen: it shows the current patient's info and the test menu, reacts to
 * two app-wide events, and sends session results through the configured interoperability channel.
 * Configuration, an optional message box and an optional patient-list unit of work come in through
 * the constructor. Patient and session come from SelectedPatientUtility, which must hold a current
 * selection before Info, print preview or sending are used. Print preview opens a popup for the
 * session of the current session's first trial. Closing the test asks the shell to unload content
 * back to the archive menu.
 */
using System.Linq;
using System.Threading.Tasks;
using BradeRio;
using GaltaTia.Enums;
using ValneviaWpfUtilities;
using DrataRa.Enums;
using DrataRa.Interfaces.Models;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels.Elements;
using DrataRa.ViewModels.Prints;
using DrataRa.Views;

namespace DrataRa.ViewModels.OximetryExam
{
    public class OximetryViewModel : DesertViewModel
    {
        private readonly IAppConfiguration _appConfiguration;

        private readonly IValneviaMessageBox _valneviaMessageBox;
        private readonly ISinglePatientUnitOfWork _singlePatientUnitOfWork;
        private readonly IPatientListUnitOfWork _patientUnitOfWork;

        private PatientInfoViewModel? info;
        private TestMenuViewModel? _testMenuViewModel;

        /// <summary>
        /// The message box and patient-list unit of work default to null. When the unit of work is
        /// null, SendResultsViaInteroperability does nothing. When the message box is null, the
        /// outcome of a send is not shown.
        /// </summary>
        public OximetryViewModel(IAppConfiguration appConfiguration, IValneviaMessageBox valneviaMessageBox = null, IPatientListUnitOfWork patientUnitOfWork = null) :
                   base([DesertEvent.OPEN_PRINT_PREVIEW,
                         DesertEvent.CloseRespiratoryTest])
        {
            _appConfiguration = appConfiguration;
            _valneviaMessageBox = valneviaMessageBox;
            _patientUnitOfWork = patientUnitOfWork;
        }

        public PatientInfoViewModel? Info
        {
            // Built from the patient selected at the first read and then cached. A later change of
            // selection is not reflected unless Info is set again.
            get => info ??= new PatientInfoViewModel(SelectedPatientUtility.CurrentSelectedPatient);
            set => ChangeProperty(ref info, value);
        }

        /// <summary>
        /// True whenever any interoperability standard is configured, whatever its value.
        /// </summary>
        public bool IsSlaveMode => _appConfiguration.InteroperabilityStandard != null;

        public bool CanSendResultsViaInteroperability => _appConfiguration.CanSendResultsViaInteroperability;

        public SimpleCommand SendResultsViaInteroperabilityCommand
        {
            // Each read returns a new command wrapping the async send method.
            get { return new SimpleCommand(SendResultsViaInteroperability); }
        }

        /// <summary>
        /// Created on first access for the oximetry trial type, then reused for the view model's
        /// lifetime.
        /// </summary>
        public TestMenuViewModel TestMenuViewModel => _testMenuViewModel ??= new TestMenuViewModel(TrialTypeCode.Oximetry);

        public override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            // Reading the property here creates the menu if it was never accessed, so the
            // unsubscribe always has an instance to act on.
            TestMenuViewModel.UnsubscribeFromEvents();
        }

        #region Print and Export
        private static void PrintPreview()
        {
            // A fresh oximetry unit of work is resolved for each preview and disposed when the
            // method ends.
            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>();
            // First throws if the current session has no trials, so that case never reaches the
            // null check below.
            var trialId = SelectedPatientUtility.CurrentSelectedSession.Trials.First().Id;
            // The async query is waited on synchronously, which blocks the calling thread until
            // the untracked trial is returned.
            var spiroTrial = unitOfWork.GetOxiTrialByIdNoTrackAsync(trialId).GetAwaiter().GetResult();
            // A missing trial and a trial without a session both end in the no-trials error
            // instead of an empty preview.
            if (spiroTrial?.Session == null)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources1.NoTrialsToPrint);
                return;
            }
            SessionPrintPreviewViewModel printPreview = new SessionPrintPreviewViewModel() { ItemsToPrint = [spiroTrial.Session] };

            var popup = new PrintPreviewPopup() { DataContext = printPreview };
            popup.Show();
        }
        #endregion

        #region AppEvents
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            // Handles the same two events passed to the base constructor; any other event reaches
            // only the base handler.
            switch (appEvent)
            {
                case DesertEvent.CloseRespiratoryTest:
                    // Asks the shell to unload the current content, passing the archive menu item
                    // as the parameter.
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UnloadContent, MainMenuItem.ARCHIVE);
                    break;
                case DesertEvent.OPEN_PRINT_PREVIEW:
                    PrintPreview();
                    break;
            }
        }
        #endregion

        #region SendResultsViaInteroperability

        private async Task SendResultsViaInteroperability()
        {
            if (CanSendResultsViaInteroperability && _patientUnitOfWork != null)
            {
                // The pattern is true when the configuration is null, is not a DDS configuration,
                // or is one with IsPlatinumRequired true. Example: provider DDS with
                // IsPlatinumRequired false lets the send proceed. Provider DDS with
                // IsPlatinumRequired true on a non-platinum build shows the upgrade popup, and
                // nothing is exported.
                if (_appConfiguration.InteroperabilityProvider == ValneviaSupportedProvider.DDS &&
                    (_appConfiguration.InteroperabilityConfiguration is not DrataRa.Models.Services.DDS.DDSConfiguration { IsPlatinumRequired: false }) && !VersionUtility.IsPlatinumVersion)
                {
                    AdvertisementService.ShowPopupToBuyPlatinum();
                    return;
                }

                // The null-forgiving operator assumes a session is selected. The bool that
                // SaveResults returns selects the info or error message below.
                var result = await _patientUnitOfWork.SaveResults(SelectedPatientUtility.CurrentSelectedSession!.Id);
                if (result)
                {
                    _valneviaMessageBox?.ShowInfoMessage("The results of the session have been exported.");
                }
                else
                {
                    _valneviaMessageBox?.ShowErrorMessage("The session has not been exported. Please try again or contact your center.");
                }
            }
        }

        #endregion
    }
}
