/*
 * Shows stored calibrations as a paged, append-only list of row view models, loading 50 at a time
 * from the unit of work. The constructor starts page 0. OnEndOfListReached advances the page and
 * appends the next batch, and toggling the RFID filter clears the list and reloads from page 0.
 * IsLoading guards every load and also drives the empty-list text. Closing disposes the unit of
 * work.
 */
using BradeRio;
using MidaVik;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.ViewModels.Calibrations
{
    public class CalibrationListViewModel : BaseLoadingViewModel
    {
        private int _currentPage;
        private const int CALIBRATIONS_PER_PAGE = 50;
        private readonly ICalibrationUnitOfWork _calibrationUnitOfWork;
        private ObservableCollection<CalibrationListItemViewModel> _calibrationList = new();
        private bool _isOnlyActualRFIDTurbineChecked;
        
        public ObservableCollection<CalibrationListItemViewModel> CalibrationList
        {
            get => _calibrationList; 
            private set => ChangeProperty(ref _calibrationList, value); 
        }

        /// <summary>
        /// False while loading, so the empty text does not appear before the first page arrives.
        /// </summary>
        public bool ShouldShowEmptyListText => !IsLoading && CalibrationList.Count == 0;

        public bool IsOnlyActualRFIDTurbineChecked { 
            get => _isOnlyActualRFIDTurbineChecked; 
            set {
                ChangeProperty(ref _isOnlyActualRFIDTurbineChecked, value);
                // Every assignment reloads from page 0, even when the value did not change.
                LoadCalibrations(true);
            } 
        }

        public bool IsRFIDDevice => (MainUserControlViewModel.Instance.ConnectedDevice?.Info.TypeId).IsRfidDevice();

        public CalibrationListViewModel(ICalibrationUnitOfWork calibrationUnitOfWork)
        {
            _calibrationUnitOfWork = calibrationUnitOfWork;
            // The first load is not awaited, so the constructor returns before any rows arrive.
            LoadCalibrations();            
        }

        public SimpleCommand CloseCommand
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    _calibrationUnitOfWork?.Dispose();
                    PopupUtility.ClosePopup();
                });
            }
        }

        #region Logic

        internal async Task OnEndOfListReached()
        {
            _currentPage++;
            await LoadCalibrations();
        }

        protected override void OnLoadingChanged()
        {
            base.OnLoadingChanged();
            NotifyPropertyChanged(nameof(ShouldShowEmptyListText));
        }
        private async Task LoadCalibrations(bool loadFromToggleButton = false)
        {
            // A request made while another load is running is dropped, not queued.
            if (IsLoading)
            {
                return;
            }

            IsLoading = true;

            try
            {
                if (loadFromToggleButton)
                {
                    ResetCalibrationList();
                }

                var connectedDevice = MainUserControlViewModel.Instance.ConnectedDevice;
                var serialRfid = GetSerialRfid(connectedDevice);
                // The RFID flag is sent only for an RFID device type while a device is connected.
                // GetSerialRfid gives null when the checkbox is off, no device is present, or the
                // tag read failed.
                bool isRfidChecked = IsRFIDDevice && connectedDevice != null;
                AddCalibrations(await _calibrationUnitOfWork.GetCalibrationsPaged(_currentPage, CALIBRATIONS_PER_PAGE, isRfidChecked, serialRfid));
            }
            finally
            {
                // Runs even if the query throws, so IsLoading does not stay set.
                IsLoading = false;
                NotifyPropertyChanged(nameof(ShouldShowEmptyListText));
            }
        }
        private void ResetCalibrationList()
        {
            _currentPage = 0;
            CalibrationList.Clear();
        }

        private string GetSerialRfid(ValneviaDevice valneviaDevice)
        {
            if (valneviaDevice != null && IsOnlyActualRFIDTurbineChecked)
            {
                var rfidData = valneviaDevice.GetRfidData();
                if (rfidData != null && !rfidData.IsReadingTagError)
                {
                    // A readable tag with no serial number yields an empty string rather than
                    // null.
                    return valneviaDevice.GetRfidData().SerialNumber ?? string.Empty;
                }
            }
            return null;
        }

        private void AddCalibrations(IEnumerable<CalibrationListItemViewModel> calibrationViewModels)
        {
            foreach (var viewModel in calibrationViewModels)
            {
                // Rows are added one at a time to the existing collection, so the bound view
                // receives each addition.
                CalibrationList.Add(viewModel);
            }
        }

        #endregion

    }
}
