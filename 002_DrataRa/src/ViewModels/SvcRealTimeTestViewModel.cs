/*
 * Specialises the live spirometry test for SVC: after the base constructor has read turbine state,
 * it attaches three device handlers and names the test. Curve points only move the feedback from
 * start-blowing to keep-blowing, while the plateau and ventilatory profile events set their own
 * texts.
 */
using BradeRio.Properties;
using MidaVik;
using DrataRa.Properties;

namespace DrataRa.ViewModels
{
    public class SvcRealTimeTestViewModel : SpirometryRealTimeTestViewModel
    {
        public SvcRealTimeTestViewModel()
        {
            SubscribeToDeviceEvents();

            RealTimeTestName = string.Format(AppResources.SpirometryRealtimeTestName, resParameters.SVC);
        }

        internal override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            if (Device != null)
            {
                Device.OnVcVolumeTime -= OnVcCurvePoint;
                Device.OnVcVentilatoryProfile -= OnVentilatoryProfilePerformed;
                Device.OnPlateauOrFet15Indicator -= OnPlateauOrFet15;
            }
        }

        /// <summary>
        /// Also reached through the base ConnectedDevice handler; UnsubscribeFromEvents detaches
        /// the same three handlers.
        /// </summary>
        internal override void SubscribeToDeviceEvents()
        {
            if (Device != null)
            {
                Device.OnVcVolumeTime += OnVcCurvePoint;
                Device.OnVcVentilatoryProfile += OnVentilatoryProfilePerformed;
                Device.OnPlateauOrFet15Indicator += OnPlateauOrFet15;
            }
        }

        private void OnVcCurvePoint(object sender, VolumeAndTimeArgs e)
        {
            // Only a point arriving while the text reads StartBlowing changes it, so later points
            // leave plateau or profile messages in place.
            if (string.Equals(FeedbackText, AppResources.StartBlowing))
            {
                OnSpirometryCurvePoint();
            }
        }


        private void OnVentilatoryProfilePerformed(object sender, System.EventArgs e)
        {
            FeedbackText = AppResources.VentilatoryProfilePerformed;
        }
    }
}
