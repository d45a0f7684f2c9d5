/*
 * Plots vital-capacity volume-time points from the connected device on a chart. OnNewPoint is
 * attached to the device's OnVcVolumeTime event, and UpdatePoints is handed to the base class as
 * MethodToInvoke.
 */
using RenraLio.Interfaces;
using BradeRio;
using System.Collections.Generic;
using System.Windows.Threading;
using DrataRa.Services;

namespace DrataRa.Helper.Services
{
    /// <summary>
    /// Class handling volume and time curve optimizations
    /// </summary>
    internal class SvcVolumeTimeCurveOptimizer : BaseSpirometryCurveOptimizer<MidaVik.VolumeAndTimeArgs>
    {
        internal SvcVolumeTimeCurveOptimizer(IChart volumeTimeChart) : base(volumeTimeChart)
        {
            MethodToInvoke = UpdatePoints;
        }

        internal override void SubscribeToDeviceCallback()
        {
            if (ConnectedDevice != null)
            {
                // Hooked before the base subscription, and unhooked after the base in the reverse
                // method, so the two orders mirror each other.
                ConnectedDevice.OnVcVolumeTime += OnNewPoint;
            }

            base.SubscribeToDeviceCallback();
        }

        internal override void UnsubscribeToDeviceCallback()
        {
            base.UnsubscribeToDeviceCallback();
            if (ConnectedDevice != null)
            {
                ConnectedDevice.OnVcVolumeTime -= OnNewPoint;
            }
        }

        private void UpdatePoints(List<MidaVik.VolumeAndTimeArgs> points)
        {
            points.ForEach((point) =>
            {
                // Every point goes to series 0, with time on the x axis and volume as a nullable y
                // value.
                Chart.AddPoint(0, (float)point.Time, (float?)point.Volume);
            });
        }
    }
}
