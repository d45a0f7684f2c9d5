/*
 * Plots live MVV volume over time by attaching to the device's volume-time event and passing each
 * batch from the base polling loop to the chart.
 */
using RenraLio.Interfaces;
using MidaVik;

namespace DrataRa.Helper.Services;

internal class MvvVolumeTimeCurveOptimizer : BaseSpirometryCurveOptimizer<VolumeAndTimeArgs>
{
    internal MvvVolumeTimeCurveOptimizer(IChart volumeTimeChart)
        : base(volumeTimeChart)
    {
        MethodToInvoke = UpdatePoints;
    }

    internal override void SubscribeToDeviceCallback()
    {
        if (ConnectedDevice is not null)
        {
            ConnectedDevice.OnMvvVolumeTime += OnNewPoint;
        }

        base.SubscribeToDeviceCallback();
    }

    internal override void UnsubscribeToDeviceCallback()
    {
        base.UnsubscribeToDeviceCallback();

        if (ConnectedDevice is not null)
        {
            ConnectedDevice.OnMvvVolumeTime -= OnNewPoint;
        }
    }

    private void UpdatePoints(List<VolumeAndTimeArgs> points)
    {
        points.ForEach(point => Chart.AddPoint(0, (float)point.Time, (float)point.Volume));
    }
}
