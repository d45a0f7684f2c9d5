/*
 * Backs a popup that suggests existing patients while the user types. SearchCallback defaults to
 * StartPatientSearch, which asks the patient unit of work for the first 100 matches, hides their
 * context menus and drops fake patients. An empty string clears the list instead. Picking an item
 * turns on Confirm. Confirm sends SUGGESTED_PATIENT_CLICK with the item's Id and closes the popup.
 * Cancel just closes it. New patient opens the patient upsert popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.ViewModels.PatientList
{
    public class WorklistPatientsSuggestedViewModel : DesertViewModel
    {
        #region Fields

        private readonly IPatientListUnitOfWork _patientUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientListUnitOfWork>();

        private ObservableCollection<PatientListElementViewModel> _suggestedPatients;

        private PatientListElementViewModel _selectedItem;

        private Action<string> _searchCallback;

        private bool _isSearching;

        private bool _isConfirmEnabled;

        #endregion

        #region Properties

        public bool IsSearching
        {
            get => _isSearching;
            set => ChangeProperty(ref _isSearching, value, nameof(IsSearching));
        }

        public bool IsAddPatientAllowed => true;

        public ObservableCollection<PatientListElementViewModel> SuggestedPatients
        {
            get => _suggestedPatients;
            set => ChangeProperty(ref _suggestedPatients, value);
        }

        public PatientListElementViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                ChangeProperty(ref _selectedItem, value);
                // This raises a change for IsConfirmEnabled before its value changes; the next
                // line raises it again when the value really changes.
                this.NotifyPropertyChanged(nameof(IsConfirmEnabled));
                IsConfirmEnabled = value != null;
            }
        }

        public Action<string> SearchCallback
        {
            // If no callback is set, StartPatientSearch is stored and returned, so setting null
            // brings it back on the next read.
            get => _searchCallback ??= this.StartPatientSearch;
            set => ChangeProperty(ref _searchCallback, value);
        }

        public bool IsConfirmEnabled
        {
            get => _isConfirmEnabled;
            set => ChangeProperty(ref _isConfirmEnabled, value, nameof(IsConfirmEnabled));
        }

        public SimpleCommand ConfirmCommand => new (this.Confirm);

        public SimpleCommand CancelCommand => new (() => PopupUtility.ClosePopup(false));

        public SimpleCommand NewPatientCommand => new (this.NewPatient);

        #endregion

        #region  Methods

        public void StartPatientSearch(string searchString)
        {
            // A call that arrives while IsSearching is true is dropped, not queued.
            if (this.IsSearching)
            {
                return;
            }

            this.IsSearching = true;
            // Only the exact empty string clears the list; null and whitespace go on to the
            // search.
            if (searchString == string.Empty)
            {
                this.SuggestedPatients = null;
            }
            else
            {
                var configuration = new PatientSearchConfiguration
                                    {
                                        TextSearch = searchString,
                                    };
                // Fake patients are removed after the 100-row page is fetched, so if 3 of 100 rows
                // are fake only 97 are shown, even when more real matches exist.
                var result = _patientUnitOfWork.GetPatientsList(0, 100, configuration);
                result.ForEach(i => i.IsContextMenuVisible = false);
                result = result.Where(p => p.Model.IsFakePatient == false).ToList();

                this.SuggestedPatients = new ObservableCollection<PatientListElementViewModel>(
                    result);
            }

            this.IsSearching = false;
        }

        private void Confirm()
        {
            this.IsConfirmEnabled = false;
            // IsSearching is left true, so any later StartPatientSearch call returns at once while
            // the popup closes.
            this.IsSearching = true;

            // Depends on SelectedItem being set, which is the only time the setter turns Confirm
            // on.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SUGGESTED_PATIENT_CLICK, this.SelectedItem.Id);
            PopupUtility.ClosePopup(false);
        }

        private void NewPatient()
        {
            PopupUtility.ShowNewPopup(new PatientUpsertUserControl(0, true), PopupType.NEW_PATIENT_POPUP);
        }

        #endregion
    }
}
