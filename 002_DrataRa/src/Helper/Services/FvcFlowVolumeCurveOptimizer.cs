/*
 * Plots a live FVC flow-volume curve: the base loop queues and batches device flow-volume samples,
 * and UpdatePoints sends each batch to the chart line chosen by SetChartLine. The base class is
 * given true, so a (0,0) origin point is added before the first sample of each run.
 */
using RenraLio.Interfaces;
using MidaVik;

namespace DrataRa.Helper.Services;

internal class FvcFlowVolumeCurveOptimizer : BaseSpirometryCurveOptimizer<FlowAndVolumeArgs>
{
    /// <summary>
    ///     Line in chart.
    /// </summary>
    private int _chartLine;

    internal FvcFlowVolumeCurveOptimizer(IChart chart)
        : base(chart, true)
    {
        MethodToInvoke = UpdatePoints;
    }

    internal override void SubscribeToDeviceCallback()
    {
        // With no connected device, the polling loop still starts but receives no points.
        if (ConnectedDevice != null)
        {
            ConnectedDevice.OnFvcFlowVolume += OnNewPoint;
        }

        base.SubscribeToDeviceCallback();
    }

    internal override void UnsubscribeToDeviceCallback()
    {
        base.UnsubscribeToDeviceCallback();

        if (ConnectedDevice != null)
        {
            ConnectedDevice.OnFvcFlowVolume -= OnNewPoint;
        }
    }

    internal void SetChartLine(int chartLine)
    {
        _chartLine = chartLine;
    }

    private void UpdatePoints(List<FlowAndVolumeArgs> points)
    {
        var volumes = new float[points.Count];
        var flows = new float[points.Count];

        for (var i = 0; i < points.Count; i++)
        {
            var point = points[i];

            volumes[i] = point.Volume;
            flows[i] = point.Flow;
        }

        // One AddPoints call per batch, with volume on x and flow on y. For example, a batch of 3
        // samples becomes two arrays of length 3.
        Chart.AddPoints(_chartLine, volumes, flows);
    }
}
