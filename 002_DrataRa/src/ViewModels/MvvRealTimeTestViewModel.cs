/*
 * Real-time view model for the MVV spirometry test: it titles the test with the MVV parameter code
 * and forwards every volume-time sample from the connected device to the shared curve handling.
 */
using BradeRio;
using MidaVik;
using DrataRa.Properties;

namespace DrataRa.ViewModels
{
    public class MvvRealTimeTestViewModel : SpirometryRealTimeTestViewModel
    {
        public MvvRealTimeTestViewModel()
        {
            // Subscribes at construction, so a device must already be connected for samples to be
            // received.
            SubscribeToDeviceEvents();
            RealTimeTestName = string.Format(AppResources.SpirometryRealtimeTestName, ParameterCode.MVV.ToCustomString());
        }

        internal override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            
            if (Device != null)
            {
                Device.OnMvvVolumeTime -= OnMvvCurvePoint;
            }
        }

        internal override void SubscribeToDeviceEvents()
        {
            if (Device != null)
            {
                Device.OnMvvVolumeTime += OnMvvCurvePoint;
            }
        }

        /// <summary>
        /// Unlike the FVC variant, samples are forwarded without checking the feedback text.
        /// </summary>
        private void OnMvvCurvePoint(object sender, VolumeAndTimeArgs e)
        {
            OnSpirometryCurvePoint();
        }
    }
}
