/*
 * Lets the user search deleted patients by a text filter, select whole patients or single trials,
 * and restore them. LoadData empties and refills DeletedPatients through the unit of work only
 * when Filter is non-empty, and MapData builds one row per patient with two extra lookups each.
 * Row selection changes arrive as ListElementHasBeenSelected events and recompute
 * IsSomethingSelected. RecoveryData gathers the selected patient, trial and session ids, restores
 * them, removes restored patients from the list, broadcasts events so other views refresh, reports
 * the outcome and reloads. Close disposes the unit of work and closes the popup.
 */
using SymeTro.Utility;
namespace DrataRa.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using BradeRio;
    using Properties;
    using Services;
    using Services.UnitsOfWork;
    using Views;
    using Enums;

    /// <summary>
    /// ViewModel that implements the deleted patients recovery to see which patients can be
    /// recovered
    /// </summary>
    public class RecoveryPatientsViewModel : DesertViewModel
    {
        private readonly IRecoveryPatientsUnitOfWork _recoveryPatientsUnitOfWork;
        private string filter;
        private ObservableCollection<PatientToRecoverViewModel> _deletedPatients;
        /// <summary>
        /// Starting at true means the first SelectAll selects every patient.
        /// </summary>
        private const bool SelectingAllInit = true;
        private bool selectingAll = SelectingAllInit;
        private bool isSomethingSelected;
        private bool hasPatientsToRecover;
        private bool isLoading;
        private string selectionTypeText = AppResources.SelectAll;
        private Action<string> _searchCallback;

        public RecoveryPatientsViewModel(IRecoveryPatientsUnitOfWork recoveryPatientsUnitOfWork) : base(DesertEvent.ListElementHasBeenSelected)
        {
            _recoveryPatientsUnitOfWork = recoveryPatientsUnitOfWork;
            // The search box calls this callback with the typed text; it can be replaced through
            // SearchCallback.
            _searchCallback = _automaticSearchingCallBack;
        }

        /// <summary>
        /// Each read of a command property creates a new SimpleCommand instance.
        /// </summary>
        public SimpleCommand RecoveryDataCommand =>
            new SimpleCommand(RecoveryData);

        public SimpleCommand SelectAllCommand =>
            new SimpleCommand(SelectAll);

        public SimpleCommand CloseCommand =>
            new SimpleCommand(Close);

        private bool SelectingAll
        {
            get => selectingAll;
            set
            {
                selectingAll = value;
                // True shows the "select all" label, false the "unselect all" label, so the button
                // text always names the next action.
                SelectionTypeText = value ? AppResources.SelectAll : AppResources.UnselectAll;
            }
        }

        public string Filter {
            get => filter;
            set => ChangeProperty(ref filter, value);
        }

        public ObservableCollection<PatientToRecoverViewModel> DeletedPatients
        {
            get => _deletedPatients;
            set => ChangeProperty(ref _deletedPatients, value);
        }

        public string SelectionTypeText
        {
            get => selectionTypeText;
            set => ChangeProperty(ref selectionTypeText, value);
        }

        public bool IsSomethingSelected
        {
            get => isSomethingSelected;
            set => ChangeProperty(ref isSomethingSelected, value);
        }

        public bool HasPatientsToRecover
        {
            get => hasPatientsToRecover;
            set => ChangeProperty(ref hasPatientsToRecover, value);
        }

        public bool IsLoading
        {
            get => isLoading;
            set => ChangeProperty(ref isLoading, value);
        }

        public Action<string> SearchCallback
        {
            get => _searchCallback;
            set => ChangeProperty(ref _searchCallback, value);
        }


        /// <summary>
        ///     Executes when an event was triggered
        /// </summary>
        /// <param name="appEvent">This variable has the triggered event </param>
        /// <param name="parameter">Parameters are variables that gives extra information about the event if registered. </param>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            // Only row selection events are handled here; everything else goes to the base class
            // only.
            if (appEvent != DesertEvent.ListElementHasBeenSelected) 
                return;
            
            SelectionHasChanged();
        }

        private void SelectionHasChanged()
        {
            if (DeletedPatients == null)
                return;

            var result = DeletedPatients.Any(p => p.Selected);

            if (!result)
            {
                // With no patient selected, a patient with at least one selected trial also
                // counts; a patient whose Trials is null counts as having none, because the lifted
                // comparison with null is false.
                result = DeletedPatients.Any(p => p.Trials?.Count(t => t.Selected) > 0);
            }

            IsSomethingSelected = result;
        }
        
        /// <summary>
        /// Declared async void because it is run by a command, so exceptions raised outside the try
        /// block are not observed by any caller.
        /// </summary>
        private async void RecoveryData()
        {
            IsLoading = true;
            // A short delay before the work, after IsLoading is set to true.
            await Task.Delay(100);
            // Ids are gathered before anything is restored or removed from the list.
            var patientIds = GetPatientIdsToRestore();
            var trialIds = GetTrialIdsToRestore();
            var sessionIds = GetSessionsIdsToRestore();

            string errors = null;
            try
            {
                // Patients are restored before trials.
                _recoveryPatientsUnitOfWork.RestoreDeletedPatientsById(patientIds);
                _recoveryPatientsUnitOfWork.RestoreDeletedTrialsById(trialIds);

                // Restored patients are removed from the visible list one by one; ids with no
                // matching row are skipped.
                Array.ForEach(patientIds, i =>
                {
                    var patientToRestore = DeletedPatients?.FirstOrDefault(p => p.Id == i);

                    if (patientToRestore != null) DeletedPatients?.Remove(patientToRestore);
                });

                await Task.Delay(500);

                //Setta il paziente selezionato anche nel main, altrimenti se vado sull'archivio, cliccando il trial selezionato viene controllato il paziente loadato nel main e lì non si trovano i trials del paziente cancellato
                if (SelectedPatientUtility.CurrentSelectedPatient != null)
                {
                    var currPatientId = SelectedPatientUtility.CurrentSelectedPatient.Id;
                    if (patientIds.Any(id => id == currPatientId))
                    {
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.PatientSelected, true);
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.LoadMainPatientTrials);
                    }
                }

                await Task.Delay(500);

                // Each restored patient id is broadcast so views holding that patient can refresh,
                // with 500 ms pauses between the broadcast steps.
                patientIds.ForEach(id => AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UpdatePatientViewModel, id));

                await Task.Delay(500);

                // One TestListTrialApproved event per collected session id.
                sessionIds.ForEach(id => AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TestListTrialApproved, new TrialManipulationArgs { SessionId = id }));
            }
            catch (Exception e)
            {
                // The inner exception's message is appended when there is one; otherwise the
                // second line stays empty.
                errors = e.Message + Environment.NewLine + e.InnerException?.Message;
            }

            if (string.IsNullOrEmpty(errors))
            {
                // The counts are the numbers of ids sent for restore, not a count returned by the
                // database.
                ValneviaMessageBox.Instance.ShowInfoMessage($"Sono stati recuperati {patientIds.Length} pazienti e {trialIds.Length} trial");
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage("Some DB Error occours: " + errors);
            }

            // Reloads with the current Filter, so the list matches the database after the restore.
            await LoadData();

            IsLoading = false;
        }

        public void SelectAll()
        {
            // Every patient gets the current SelectingAll value, then the flag is flipped: the
            // first click selects all and shows "unselect all", the second clears all and shows
            // "select all" again.
            DeletedPatients?.ForEach(p => p.Selected = SelectingAll);

            IsSomethingSelected = SelectingAll;

            SelectingAll = !SelectingAll;
        }

        /// <summary>
        /// A null filter keeps the previous Filter, while an empty string replaces it; an empty
        /// Filter leaves the list empty, skips the query and resets the select-all state.
        /// </summary>
        public async Task LoadData(string filter = null)
        {
            
            if (DeletedPatients == null)
                DeletedPatients = new ObservableCollection<PatientToRecoverViewModel>();

            // Clearing before the query means that, for a moment, the list is empty even when
            // results will come back.
            DeletedPatients.Clear();
            IsSomethingSelected = false;

            if (filter != null)
            {
                Filter = filter;
            }
            
            
            if (string.IsNullOrEmpty(Filter))
            {
                HasPatientsToRecover = false;
                SelectingAll = true;
                return;
            }
            
            var patients = (await _recoveryPatientsUnitOfWork.GetDeletedPatients(Filter)).ToList();

            var foundedPatients = await MapData(patients);
            
            foundedPatients?.ForEach(i => DeletedPatients.Add(i));
            
            // Drives the visibility of the results; false when the query found nothing.
            HasPatientsToRecover = DeletedPatients.Any();
        }

        /// <summary>
        /// Awaits each patient's deleted-trial lookup in turn; a null list gives an empty result.
        /// </summary>
        public async Task<List<PatientToRecoverViewModel>> MapData(List<Patient> patients)
            {
            var patientDeleteds = new List<PatientToRecoverViewModel>();

            if (patients != null)
            {
                foreach (var patient in patients)
                {
                    var patientDeleted = new PatientToRecoverViewModel
                    {
                        Id = patient.Id,
                        FirstName = patient.FirstName,
                        LastName = patient.LastName,
                        BirthDate = patient.DateOfBirth,
                        Code = patient.Code,
                        IsOpenArrowEnabled = await _recoveryPatientsUnitOfWork.PatientHasDeletedTrials(patient.Id),
                        CodeAlreadyExistsInDB = _recoveryPatientsUnitOfWork.AnotherPatientAlreadyHasHisCode(patient.Id, patient.Code)
                    };

                    patientDeleteds.Add(patientDeleted);
                }
            }

            return patientDeleteds;
        }

        private int[] GetPatientIdsToRestore()
        {
            var patientIds = new List<int>();

            // Only whole-patient selections count here; selected trials are collected separately.
            DeletedPatients?.Where(p => p.Selected).ForEach(p => { patientIds.Add(p.Id); });

            return patientIds.ToArray();
        }

        private int[] GetSessionsIdsToRestore()
        {
            var sessionIds = new List<int>();

            DeletedPatients?.ForEach(p =>
            {
                // Trials is not checked for null here, unlike in SelectionHasChanged.
                p.Trials.Where(t => t.Selected)
                    .ForEach(t =>
                    {
                        // A non-null session id is added only once even if several of its trials
                        // are selected; a missing SessionId is stored as 0.
                        if (!sessionIds.Any(i => i == t.SessionId))
                            sessionIds.Add(t.SessionId ?? default(int));
                    });
            });

            return sessionIds.ToArray();
        }

        private int[] GetTrialIdsToRestore()
        {
            var trialIds = new List<int>();

            DeletedPatients?.ForEach(p =>
            {
                // Every selected trial id is added, with no de-duplication, across all listed
                // patients.
                p.Trials.Where(t => t.Selected).ForEach(t =>
                {
                    trialIds.Add(t.Id);
                });
            });

            return trialIds.ToArray();
        }

        private void Close()
        {
            // The unit of work is disposed here, so this view model cannot query or restore after
            // closing.
            _recoveryPatientsUnitOfWork?.Dispose();
            PopupUtility.ClosePopup();
        }

        private async void _automaticSearchingCallBack(string textSearch)
        {
            // Shows the loading state around the reload triggered by the search text.
            IsLoading = true;
            await Task.Delay(100);
            await LoadData(textSearch);
            IsLoading = false;
        }
    }
}
