/*
 * Shows the device firmware-update screen backed by a FirmwareSelectionViewModel. Device connect
 * and disconnect app events reach OnEventChanged and are passed on to the view model through two
 * events.
 */
using System;
using System.Windows;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for DeviceUpdateUserControl.xaml
    /// </summary>
    public partial class DeviceUpdateUserControl : DesertUserControl
    {
        /// <summary>
        /// These events carry the app events to the view model's handlers, always with a null
        /// sender and null args.
        /// </summary>
        protected event EventHandler OnDeviceConnected;
        protected event EventHandler OnDeviceDisconnected;

        /// <summary>
        /// Passes the two event kinds this control handles to the base constructor.
        /// </summary>
        public DeviceUpdateUserControl() : base(new Enums.DesertEvent[] { Enums.DesertEvent.deviceConnect_ASYNC, Enums.DesertEvent.deviceDisconnect_ASYNC })
        {
            this.InitializeComponent();

            // Created directly rather than resolved from the injector.
            var vm = new ViewModels.Device.FirmwareSelectionViewModel();
            this.DataContext = vm;

            this.OnDeviceConnected += vm.DeviceConnected;
            this.OnDeviceDisconnected += vm.DeviceDisconnected;

            // Detaches the handlers so the control's events no longer call into the view model
            // after unload.
            this.Unloaded += (a, b) =>
            {
                this.OnDeviceConnected -= vm.DeviceConnected;
                this.OnDeviceDisconnected -= vm.DeviceDisconnected;
            };
        }

        public override void OnEventChanged(Enums.DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case Enums.DesertEvent.deviceDisconnect_ASYNC:
                    this.OnDeviceDisconnected?.Invoke(null, null);
                    break;
                case Enums.DesertEvent.deviceConnect_ASYNC:
                    this.OnDeviceConnected?.Invoke(null, null);
                    break;
            }
        }
    }
}
