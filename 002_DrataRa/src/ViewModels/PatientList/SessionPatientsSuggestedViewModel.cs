/*
 * Drives the popup that moves chosen sessions to another patient. Typing runs StartPatientSearch,
 * which fills SuggestedPatients with non-fake matches. Choosing a row enables Confirm. Confirm
 * loads each session listed in SessionsIds, points it at the chosen patient, recalculates its
 * interpretation and saves all of them together. It then removes the former patients through
 * RemoveFakePatients, broadcasts app events so the patient list refreshes, and closes the popup.
 * SessionsIds must be set before Confirm runs, as the list row does when it opens the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Extensions;
using DrataRa.Helper.Utilities;
using DrataRa.Models;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using BradeRio;
using SyviVia.Interfaces;
using DrataRa.Services;

namespace DrataRa.ViewModels.PatientList
{
    public class SessionPatientsSuggestedViewModel : DesertViewModel
    {
        /// <summary>
        /// Resolved once when the view model is created, and shared by search and Confirm.
        /// </summary>
        private readonly IPatientListUnitOfWork patientUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientListUnitOfWork>();

        private bool isSearching;

        private ObservableCollection<PatientListElementViewModel> _suggestedPatients;
        private PatientListElementViewModel _selectedItem;

        private Action<string> _searchCallback;

        public bool IsSearching
        {
            get { return isSearching; }
            set { ChangeProperty(ref isSearching, value); }
        }

        public ObservableCollection<PatientListElementViewModel> SuggestedPatients
        {
            get { return _suggestedPatients; }
            set { ChangeProperty(ref _suggestedPatients, value); }
        }

        public PatientListElementViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                ChangeProperty(ref _selectedItem, value);
                NotifyPropertyChanged(nameof(IsConfirmEnabled));
                // Confirm is enabled only while a row is selected, which keeps SelectedItem
                // non-null when Confirm reads its Id.
                this.IsConfirmEnabled = value != null;
            }
        }

        public Action<string> SearchCallback
        {
            // When the view has not supplied a callback, searching falls back to
            // StartPatientSearch, which is created on first read.
            get { return _searchCallback ?? (_searchCallback = StartPatientSearch); }
            set { ChangeProperty(ref _searchCallback, value); }
        }
        
        public void StartPatientSearch(string searchString)
        {
            // IsSearching doubles as a guard, so a search started while another is running, or
            // while Confirm is working, is ignored.
            if (IsSearching)
                return;

            IsSearching = true;

            // An empty string clears the suggestions to null rather than to an empty collection.
            if (searchString == "")
            {
                SuggestedPatients = null;
            }
            else
            {
                var patientsList = new List<PatientListElementViewModel>();
                var searchConfiguration = new PatientSearchConfiguration();

                searchConfiguration.TextSearch = searchString;

                // The query is made with the arguments 0 and 100. Fake patients are removed
                // afterwards, so fewer rows than the query returned may be shown.
                patientsList = patientUnitOfWork.GetPatientsList(0, 100, searchConfiguration);

                // All patients that are not fake created by software
                patientsList.ForEach(i => i.IsContextMenuVisible = false);
                patientsList = patientsList.Where(p => !p.Model.IsFakePatient).ToList();

                SuggestedPatients = new ObservableCollection<PatientListElementViewModel>(patientsList);
            }

            IsSearching = false;
        }

        private bool isConfirmEnabled;
        public bool IsConfirmEnabled
        {
            get => isConfirmEnabled;
            set => ChangeProperty(ref isConfirmEnabled, value);
        }
        
        public IEnumerable<int> SessionsIds { private get; set; }

        /// <summary>
        /// Because the method is async void, callers cannot await it or observe its exceptions.
        /// </summary>
        public async void Confirm()
        {
            IsConfirmEnabled = false;
            IsSearching = true;

            var patient = await patientUnitOfWork.GetById<Patient>(SelectedItem.Id);
            var patientsIds = new List<int>();
            var sessionsToSave = new List<Session>();

            foreach (var sessionId in SessionsIds)
            {
                var session = await patientUnitOfWork.GetById<Session>(sessionId);
                // The original owner's id is recorded before the session is reassigned, so the
                // former patients can be passed to RemoveFakePatients later.
                patientsIds.Add(session.Patient.Id);

                session.Patient = patient;
                // The patient details are rebuilt from the new patient, and the interpretation is
                // recalculated after the switch.
                session.PatientDetails = new PatientDetails(session.Patient);

                DeviceAndInterpretationUtility.CalculateSessionInterpretation(session, true);

                sessionsToSave.Add(session);
            }

            // All sessions are saved in one call, before any former patient is removed.
            await patientUnitOfWork.SaveMultipleEntities(sessionsToSave);

            using (var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<PatientUnitOfWork>())
            {
                // Distinct ensures that a former patient who owned several sessions is passed only
                // once.
                await unitOfWork.RemoveFakePatients(patientsIds.Distinct().ToList());

                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SessionAssignToAnotherPatient, 
                    sessionsToSave.Select(s => s.Id).ToList());

                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ForceUpdatePatientList, true);

                // RefreshPatientList is sent 100 ms after ForceUpdatePatientList and carries the
                // id of the patient who received the sessions.
                await Task.Delay(100);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RefreshPatientList, patient.Id);

                SpirometryUnitOfWorkInstanceManager.UpdateInstance();
                PopupUtility.ClosePopup(false);
            }
        }

        #region Commands

        public SimpleCommand ConfirmCommand
        {
            get { return new SimpleCommand(Confirm); }
        }

        public SimpleCommand CancelCommand
        {
            get { return new SimpleCommand(() => PopupUtility.ClosePopup(false)); }
        }

        #endregion
    }
}
