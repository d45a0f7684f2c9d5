/*
 * Spirometry real-time test screen that adds pre/post trial data, optional bronchial-challenge
 * agent details, device timer handling and keyboard shortcuts to RealTimeTestUserControl. While
 * loaded, it subscribes to the DeviceDisconnected and KeyPressed app events and to the device's
 * timer events, and it removes them on unload. When a trial completes, it stamps the stored trial
 * data onto it, runs the base handling, then raises TestFinished. A disconnect cancels the device
 * test, shows an error and tells listeners the test ended.
 */
using BradeRio;
using MidaVik;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Helper.Services;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.Views
{
    public class SpirometryRealTimeUserControl : RealTimeTestUserControl
    {
        /// <summary>
        /// Used for a pre/post trial with an optional step id; the challenge agent properties keep
        /// their default values.
        /// </summary>
        public SpirometryRealTimeUserControl(PrePostTrialCode prePostTrialCode, int? postStepId)
        {
            PrePostTrial = prePostTrialCode;
            PostStepId = postStepId;
        }

        /// <summary>
        /// Used for a challenge trial, where PostStepId stays null. The agent values are copied
        /// onto the trial only when prePostTrialCode is BRCH.
        /// </summary>
        public SpirometryRealTimeUserControl(PrePostTrialCode prePostTrialCode, 
            BcAgent bcAgent, float? bcAgentDosage, MeasureUnit bcAgentDosageMeasureUnit, float? bcAgentConcentration, MeasureUnit bcAgentConcentrationMeasureUnit)
        {
            PrePostTrial = prePostTrialCode; 
            BroncoChallengeBcAgent = bcAgent; 
            BcAgentDosage = bcAgentDosage;
            BroncoChallengeBcAgentDosageMeasureUnit = bcAgentDosageMeasureUnit; 
            BcAgentConcentration = bcAgentConcentration; 
            BroncoChallengeBcAgentConcentrationMeasureUnit = bcAgentConcentrationMeasureUnit;
        }
         
        private PrePostTrialCode PrePostTrial { get; set; }
        private int? PostStepId { get; set; }
        private BcAgent BroncoChallengeBcAgent { get; }
        private float? BcAgentDosage { get; }
        private MeasureUnit BroncoChallengeBcAgentDosageMeasureUnit { get; }
        private float? BcAgentConcentration { get; }
        private MeasureUnit BroncoChallengeBcAgentConcentrationMeasureUnit { get; }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.DeviceDisconnected, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.KeyPressed, this);

            if (MyDevice != null)
            {
                MyDevice.OnTimerChanged += OnTimerChanged;
            }
        }

        protected override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.DeviceDisconnected, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.KeyPressed, this);

            if (MyDevice != null)
            {
                MyDevice.OnTimerChanged -= OnTimerChanged;
            }
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.DeviceDisconnected:
                    // The null-conditional call lets the notification steps in
                    // OnDeviceDisconnected run even when no device is connected.
                    MyDevice?.CancelTest();
                    OnDeviceDisconnected();
                    break;

                case DesertEvent.KeyPressed:
                    // The parameter must be a KeyEventArgs, since OnKeyPressed reads its Key
                    // without a null check.
                    OnKeyPressed(null, parameter as KeyEventArgs);
                    break;
            }
        }

        internal virtual void OnDeviceDisconnected()
        {
            ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.DeviceNotConnected, null);
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ModifyTestnardMainPanel, true);
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TestInStatusChanged, new RealTimeTestStatusArgs(false, TrialType));
            UpdateParentUserControl(false);
        }

        private void OnTimerChanged(object sender, TimerAction timerAction)
        {
            switch (timerAction)
            {
                // The save button is enabled only when the device reports the timer started during
                // a test, so it stays disabled until the device starts timing.
                case TimerAction.Start:
                    Timer.StartTimer();
                    if (TestIsInProgress)
                        SaveButton.IsEnabled = true;

                    break;
                case TimerAction.Reset:
                    Timer.PauseTimer();
                    break;
            }
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Enter saves and Escape cancels, but only while TestIsInProgress; other keys
                    // are ignored.
                    if (TestIsInProgress)
                        SaveTest(null, null);
                    break;

                case Key.Escape:
                    if (TestIsInProgress)
                        CancelTest(null, null);
                    break;
            }
        }

        internal override void StartTest()
        {
            base.StartTest();
            // Disabled at each start; OnTimerChanged enables it again when the device timer
            // starts.
            if (SaveButton != null)
                SaveButton.IsEnabled = false;
        }

        internal override void StopTest(bool cancelled)
        {
            base.StopTest(cancelled);
        }

        /// <summary>
        /// Pre/post data is set before the base call, so the trial passed to the navigation service
        /// already carries it.
        /// </summary>
        internal override void OnTestComplete(object sender, TrialSpiro trial)
        {
            trial.PrePostTrial = PrePostTrial;
            trial.PostStepId = PostStepId;

            if (trial.PrePostTrial == PrePostTrialCode.BRCH)
            {
                SetBroncoChallengeValue(trial);
            }

            // The base method has no await, so it finishes, including its status events, before
            // TestFinished is raised.
            base.OnTestComplete(sender, trial);
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TestFinished, null);
        }

        /// <summary>
        /// Contains no await, so all agent values are set synchronously before OnTestComplete
        /// continues.
        /// </summary>
        private async void SetBroncoChallengeValue(TrialSpiro trial)
        {
            trial.BcAgent = BroncoChallengeBcAgent;
            trial.DosageMeasureUnit = BroncoChallengeBcAgentDosageMeasureUnit;
            trial.BcAgentDosage = BcAgentDosage;
            trial.BcAgentConcentration = BcAgentConcentration;
            trial.ConcentrationMeasureUnit = BroncoChallengeBcAgentConcentrationMeasureUnit;
        }

        protected void UpdateParentUserControl(bool isTrialCompleted)
        {
            // Called with false after a disconnect to report that the trial did not complete.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.UpdateParentUserControl, isTrialCompleted);
        }
    }
}
