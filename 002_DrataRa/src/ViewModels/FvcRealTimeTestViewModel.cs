/*
 * Real-time view model for the FVC spirometry test: it titles the test with the FVC parameter code
 * and attaches handlers for the connected device's flow-volume and plateau/FET15 events.
 * Flow-volume points reach the shared curve handling only while the feedback text asks the patient
 * to blow.
 */
using BradeRio;
using MidaVik;
using DrataRa.Properties;

namespace DrataRa.ViewModels
{
    public class FvcRealTimeTestViewModel : SpirometryRealTimeTestViewModel
    {
        public FvcRealTimeTestViewModel()
        {
            // The base constructor runs first; if no device is connected at this moment, no
            // handlers are attached.
            SubscribeToDeviceEvents();
            RealTimeTestName = string.Format(AppResources.SpirometryRealtimeTestName, ParameterCode.FVC.ToCustomString());
        }

        internal override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            // Device is looked up from the shared main view model on every access, so handlers are
            // detached from whatever device is connected at the time of the call.
            if (Device != null)
            {
                Device.OnFvcFlowVolume -= OnFvcCurvePoint;
                Device.OnPlateauOrFet15Indicator -= OnPlateauOrFet15;
            }
        }

        internal override void SubscribeToDeviceEvents()
        {
            if (Device != null)
            {
                Device.OnFvcFlowVolume += OnFvcCurvePoint;
                Device.OnPlateauOrFet15Indicator += OnPlateauOrFet15;
            }
        }

        private void OnFvcCurvePoint(object sender, FlowAndVolumeArgs e)
        {
            // Points arriving while the feedback text is anything other than the StartBlowing
            // resource are ignored.
            if (FeedbackText.Equals(AppResources.StartBlowing))
            {
                OnSpirometryCurvePoint();
            }
        }
    }
}
