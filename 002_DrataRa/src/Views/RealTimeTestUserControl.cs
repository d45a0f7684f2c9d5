/*
 * Base control for a real-time test screen: loading it starts a test, and its methods stop,
 * cancel, save and finish that test against the connected device. Subclasses provide the trial
 * type, timer, save button and the command that starts the device. Progress is broadcast through
 * app events: TestInStatusChanged with a RealTimeTestStatusArgs, and ModifyTestnardMainPanel false
 * while running and true afterwards. Device stop and cancel calls run on a worker thread and
 * report failures in a message box.
 */
using BradeRio;
using MidaVik;
using SeltaVel;
using System;
using System.Threading.Tasks;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    public class RealTimeTestUserControl : DesertUserControl
    {
        internal virtual string InitialTimerLabelContent { get => "0"; }
         
        public RealTimeTestUserControl() 
        {
            Loaded += (sender, e) => StartTest();
        }

        internal virtual TrialTypeCode TrialType { get; }
        internal virtual TestType TestEnum { get; }
        internal virtual Interfaces.Views.ITestTimer Timer { get; }
        internal virtual DesertHorizontalButton SaveButton { get; }

        internal ValneviaDevice MyDevice => MainUserControlViewModel.Instance?.ConnectedDevice;
        internal bool TestIsInProgress { get; set; } = false;
        internal virtual void StartTest()
        {
            // Raised before the try block, so it is sent even if starting the timer or the device
            // fails.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TestInStatusChanged,new RealTimeTestStatusArgs(true, TrialType));
            TestIsInProgress = true; 
            try
            {
                Timer?.ChangeTimerLabel(InitialTimerLabelContent);
                Timer?.StartAnimation();
                // The returned Task is not awaited, so StartTest carries on at once.
                SendStartTestCommand();
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ModifyTestnardMainPanel, false);
            }
            catch (Exception ex)
            {
                ValneviaExceptionHandler.ManageException(ex, true);
            }
        }

        internal virtual Task SendStartTestCommand() => Task.CompletedTask;

        /// <summary>
        /// TestIsInProgress is cleared first; the key and timer handlers in
        /// SpirometryRealTimeUserControl check it.
        /// </summary>
        internal virtual void StopTest(bool cancelled)
        {
            TestIsInProgress = false; 
            try
            {
                // Neither call is awaited, so the timer and save button are updated without
                // waiting for the device.
                if (cancelled)
                    CancelTestAsync();
                else
                    StopTestAsync();

                Timer.StopAnimation();
                Timer.PauseTimer();
                if (SaveButton != null)
                    SaveButton.IsEnabled = false;

                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ModifyTestnardMainPanel, true);
            }
            catch (Exception ex)
            {
                ValneviaExceptionHandler.ManageException(ex, true);
            }
            // Only a cancel reports the not-in-progress status here; OnTestComplete also sends it
            // when a trial arrives.
            if (cancelled)
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TestInStatusChanged, new RealTimeTestStatusArgs(false, TrialType));
        }

        internal virtual async void CancelTest(object sender, RoutedEventArgs e)
        {
            StopTest(true);
            await Task.Delay(500);
        }

        internal virtual void RestartTest(object sender, RoutedEventArgs e)
        {
            StartTest();
        }

        internal virtual void SaveTest(object sender, RoutedEventArgs e)
        {
            StopTest(false);
        }

        /// <summary>
        /// A valid trial gets turbine RFID data when the device type is RFID and data is available,
        /// is tagged with TrialType, and is passed to the navigation service; an invalid trial only
        /// shows an error. Both paths then re-enable the main panel and report the test as not in
        /// progress.
        /// </summary>
        internal virtual async void OnTestComplete(object sender, TrialSpiro trial)
        {
            if (trial.IsTrialStatusValid())
            {
                if ((MyDevice?.Info.TypeId).IsRfidDevice())
                {
                    AlvaRo.RfidTurbineInfo rfidData = MyDevice.GetRfidData();
                    if (rfidData != null)
                    {
                        // A missing serial number is stored as an empty string.
                        trial.TurbineRfid = new TrialTurbine(rfidData.SerialNumber ?? string.Empty, rfidData.ExpirationError, rfidData.InspirationError, rfidData.Delta, rfidData.Flow);
                    }
                }
                trial.TrialType = TrialType;
                DrataRa.Helper.Services.TestNavigationService.HandleEndTestRequest(TrialType, trial);
                Timer.PauseTimer();
            }
            else
            {
                ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.NotValidTest, null);
            }
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ModifyTestnardMainPanel, true);
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TestInStatusChanged, new RealTimeTestStatusArgs(false, TrialType));
        }

        internal async void StopTestAsync()
        {
            // Task.Run keeps the device call off the calling thread, and because the method is
            // async void, callers cannot wait for it.
            await Task.Run(() =>
            {
                try
                {
                    MyDevice?.StopTest();
                }
                catch (Exception ex)
                {
                    string text = $"{AppResources3.ComunicationError} {MyDevice.Info.Name}: {ex.Message} {Environment.NewLine} {AppResources4.TestAborted}";
                    ValneviaMessageBox.Instance.ShowErrorMessage(text, null);
                }
            });
        }

        internal async void CancelTestAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    MyDevice?.CancelTest();
                }
                catch (Exception ex)
                {
                    string text = $"{AppResources3.ComunicationError} {MyDevice.Info.Name}: {ex.Message} {Environment.NewLine} {AppResources4.TestAborted}";
                    ValneviaMessageBox.Instance.ShowErrorMessage(text, null);
                }
            });
        }
    }
}
