/*
 * Drives an archive download from the currently connected device and feeds its progress and result
 * to a bound view. StartProcess attaches handlers to the device's error, progress and completion
 * events, and remembers that device in _subscribedDevice so that Unsubscribe later detaches them
 * from the same instance. Completion and cancel both detach them. If the archive request throws
 * DevicePinLockedException, the code first tries the PIN last stored for the device's serial
 * number. If that fails or none is stored, it shows an unlock prompt whose callback ConfirmPIN
 * keeps retrying until the device unlocks, the user cancels, or no attempts remain. OnProgress and
 * OnFinish relay each update and the final outcome to listeners.
 */
using SyviVia.Model;
using BradeRio;
using MidaVik;
using ValneviaUtilities.ViewModels;
using System.Threading.Tasks;
using System.Windows.Forms;
using DrataRa.Views;
using DrataRa.Services;
using DrataRa.Services.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Enums;

namespace DrataRa.ViewModels.Device
{
    internal class ImportArchiveViewModel : BaseViewModel
    {
        /// <summary>
        /// Occurs when on progress.
        /// </summary>
        public event EventHandler OnProgress;

        /// <summary>
        /// Occurs when on finish.
        /// </summary>
        public event EventHandler<GetArchiveCompleteArgs> OnFinish;

        /// <summary>
        /// Percentage of the archive transfer, taken from progress events and reset to 0 after a
        /// successful finish.
        /// </summary>
        private int _progressPercentage;
        private string _info;
        private bool _startEnabled;
        /// <summary>
        /// Device whose events are currently attached; kept apart from ValneviaDevice because that
        /// property re-reads the shared connected device on every access.
        /// </summary>
        private ValneviaDevice? _subscribedDevice;

        /// <summary>
        /// Gets the valnevia device.
        /// </summary>
        /// <value>
        /// The valnevia device.
        /// </value>
        protected ValneviaDevice ValneviaDevice => MainUserControlViewModel.Instance.ConnectedDevice;

        /// <summary>
        /// Gets the cancel command.
        /// </summary>
        /// <value>
        /// The cancel command.
        /// </value>
        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// Gets or sets the percentage progress.
        /// </summary>
        /// <value>
        /// The percentage progress.
        /// </value>
        public int ProgressPercentage
        {
            get => _progressPercentage;
            set
            {
                // Change notification is raised only when the value actually differs, so repeated
                // equal progress values cause no binding updates; the other two setters follow the
                // same rule.
                if (_progressPercentage != value)
                {
                    _progressPercentage = value;
                    NotifyPropertyChanged(nameof(this.ProgressPercentage));
                }
            }
        }

        /// <summary>
        /// Gets or sets the decription information.
        /// </summary>
        /// <value>
        /// The information.
        /// </value>
        public string Info
        {
            get => _info;
            set
            {
                if (_info != value)
                {
                    _info = value;
                    NotifyPropertyChanged(nameof(this.Info));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [start enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [start enabled]; otherwise, <c>false</c>.
        /// </value>
        public bool StartEnabled
        {
            get => _startEnabled;
            set
            {
                if (_startEnabled != value)
                {
                    _startEnabled = value;
                    NotifyPropertyChanged(nameof(this.StartEnabled));
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can cancel import.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can cancel import; otherwise, <c>false</c>.
        /// </value>
        public bool CanCancelImport
        {
            get
            {
                var curDevice = MainUserControlViewModel.Instance.ConnectedDevice;

                // With no connected device, cancelling stays allowed.
                if (curDevice == null) return true;

                // Cancel is offered for every communication type except Bluetooth Low Energy.
                return curDevice.CommunicationType != CommunicationType.BluetoothLowEnergy;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportArchiveViewModel"/> class.
        /// </summary>
        public ImportArchiveViewModel()
        {
            this.CancelCommand = new RelayCommand(this.CancelOperation);
        }

        /// <summary>
        /// get archive worker event
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="GetArchiveCompleteArgs"/> instance containing the event data.
        /// </param>
        private void GetArchiveComplete(object? sender, GetArchiveCompleteArgs e)
        {
            // Handlers are detached before anything else, so the next StartProcess starts from a
            // clean subscription.
            this.Unsubscribe();

            if (e.Exception != null)
            {
                this.Info = e.Exception.Message;
            }
            else
            {
                // For example, an archive described as "Daily" with 250 records shows "Daily
                // (250)".
                this.Info = $"{e.Archive.Description} ({e.NumOfRecords})";
                this.ProgressPercentage = 0;
            }

            // Raised for both failure and success, so listeners must check e.Exception themselves.
            OnFinish?.Invoke(this, e);
        }

        private void GetArchiveProgress(object? sender, GetArchiveProgressArgs e)
        {
            this.ProgressPercentage = e.Value;
            // For example, a progress value of 40 shows "40 %".
            this.Info = $"{e.Value} %";

            this.OnProgress?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Cancel the operation.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        private  void CancelOperation(object sender)
        {
            // The device transfer is stopped before the handlers are detached, so any events it
            // still raises are not handled here; with no device only the detach and popup close
            // run.
            this.ValneviaDevice?.StopGettingArchive();
            this.Unsubscribe();
            this.StartEnabled = false;

            PopupUtility.ClosePopup();
            // Broadcasts CancelImportArchive to the rest of the application after the popup is
            // closed.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CancelImportArchive);

        }

        private void ShowDeviceError(object? sender, AlvaRo.ErrorsArgs e)
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(e.Exception.Message);
        }

        private void Unsubscribe()
        {
            // Does nothing when nothing is attached, which lets start, completion and cancel all
            // call it freely.
            if (this._subscribedDevice is null) return;
            this._subscribedDevice.OnError -= this.ShowDeviceError;
            this._subscribedDevice.OnGetArchiveProgress -= this.GetArchiveProgress;
            this._subscribedDevice.OnGetArchiveComplete -= this.GetArchiveComplete;
            this._subscribedDevice = null;
        }

        public async Task StartProcess()
        {
            // Without a connected device an error is shown and no state is changed.
            if (this.ValneviaDevice == null)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(DeviceResources.DeviceNotLinked);
                return;
            }

            this.StartEnabled = true;
           
            // Any earlier subscription is dropped before attaching, so calling StartProcess again
            // does not add the handlers twice.
            this.Unsubscribe();
            this._subscribedDevice = this.ValneviaDevice;
            this.ValneviaDevice.OnError += this.ShowDeviceError;
            this.ValneviaDevice.OnGetArchiveProgress += this.GetArchiveProgress;
            this.ValneviaDevice.OnGetArchiveComplete += this.GetArchiveComplete;
            this.Info = string.Empty;

            // Awaiting the delay returns control to the caller for 100 ms before the archive
            // request is made.
            await Task.Delay(100);

            try
            {
                // Progress and the result arrive through the attached events, not through this
                // call; only a locked PIN is handled here, and any other exception reaches the
                // caller of StartProcess.
                this.ValneviaDevice?.GetArchive();
            }
            catch (DevicePinLockedException)
            {
                String pinUsed;
                using (IDeviceInfoUnitOfWork deviceUnitOfWork =
                              DrataRaDependencyInjector.Instance.Resolve<IDeviceInfoUnitOfWork>())
                {
                    // Looks up the remembered PIN by device serial number; null means no PIN is
                    // stored.
                    pinUsed = await deviceUnitOfWork.GetLastUsedPin(this.ValneviaDevice!.Info.SerialNumber!);
                }

                if (pinUsed is not null)
                {
                    // The stored PIN is tried without prompting; if it unlocks the device, the
                    // archive is requested again.
                    if (this.ValneviaDevice.UnlockDevice(pinUsed, out var attemptsLeft))
                    {

                        this.ValneviaDevice?.GetArchive();
                    }
                    else
                    {
                        using (IDeviceInfoUnitOfWork deviceM =
                                 DrataRaDependencyInjector.Instance.Resolve<IDeviceInfoUnitOfWork>())
                        {
                            // The stored PIN did not work, so it is cleared by saving null, and
                            // the next lock goes straight to the prompt.
                            await deviceM.SaveLastPinUsed(this.ValneviaDevice.Info, null);
                        }
                        // With fewer than one attempt left the import is cancelled; otherwise the
                        // prompt shows the remaining count, sends the entered PIN to ConfirmPIN
                        // and maps dismissal to CancelOperation.
                        if (this.ValneviaDevice.Status.PinAttemptsLeft < 1)
                        {
                            ValneviaMessageBox.Instance.ShowErrorMessage("The number of attemps have been exceeded.");
                            this.CancelOperation(this);
                        }
                        else

                            UnlockDevice.Instance.Show(this.ValneviaDevice.Status.PinAttemptsLeft.Value, this.ConfirmPIN, () => this.CancelOperation(this));
                    }
                }
                else
                {
                    // With no stored PIN, the same attempt check runs before the prompt is shown.
                    if (this.ValneviaDevice.Status.PinAttemptsLeft < 1)
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage("The number of attemps have been exceeded.");
                        this.CancelOperation(this);
                    }
                    else
                        UnlockDevice.Instance.Show(this.ValneviaDevice.Status.PinAttemptsLeft.Value, this.ConfirmPIN, () => this.CancelOperation(this));
                }
            }
        }

        /// <summary>
        /// Callback for the unlock prompt. On failure it reopens the prompt with itself as the
        /// callback, which forms the retry loop.
        /// </summary>
        private async void ConfirmPIN(string pinText, bool remember)
        {
            if (this.ValneviaDevice is null)
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(DeviceResources.DeviceNotLinked);
                return;
            }

            if (ValneviaDevice.UnlockDevice(pinText, out var attemptsLeft))
            {
                if (this.ValneviaDevice is not null)
                {

                    // The PIN is stored against the device info only when the user asked to
                    // remember it, so StartProcess can try it automatically next time.
                    if (remember)
                        using (IDeviceInfoUnitOfWork deviceUnitOfWork =
                              DrataRaDependencyInjector.Instance.Resolve<IDeviceInfoUnitOfWork>())
                        {
                            await deviceUnitOfWork.SaveLastPinUsed(this.ValneviaDevice.Info, pinText);
                        }
                      // The events attached in StartProcess are still in place, so this retry
                      // reports through the same handlers.
                      this.ValneviaDevice?.GetArchive();
                }
                else
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage(DeviceResources.DeviceNotLinked);
                }
            }
            else
            {
                // Same limit as in StartProcess: below one attempt the import is cancelled,
                // otherwise the prompt is shown again.
                if (this.ValneviaDevice.Status.PinAttemptsLeft < 1)
                {
                    ValneviaMessageBox.Instance.ShowErrorMessage("The number of attemps have been exceeded.");
                    this.CancelOperation(this);
                }
                else
                    UnlockDevice.Instance.Show(this.ValneviaDevice.Status.PinAttemptsLeft.Value, this.ConfirmPIN, () => this.CancelOperation(this));
            }
        }
    }
}
