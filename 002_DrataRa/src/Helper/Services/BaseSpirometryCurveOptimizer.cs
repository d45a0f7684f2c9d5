/*
 * Streams spirometry samples from a device event to a chart without touching the UI on every
 * sample. Device callbacks call OnNewPoint, which queues each sample in a thread-safe collection.
 * A background loop started by SubscribeToDeviceCallback drains the queue about every 30 ms and
 * hands each non-empty batch to MethodToInvoke on the UI dispatcher. UnsubscribeToDeviceCallback
 * stops the loop, and one last batch is flushed afterwards. Subclasses set MethodToInvoke and
 * attach OnNewPoint to a device event.
 */
using RenraLio.Interfaces;
using MidaVik;
using System.Collections.Concurrent;
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Helper.Services;

internal abstract class BaseSpirometryCurveOptimizer<T>(IChart chart, bool isFvcFlowVolumeRealTime = false)
{
    protected AddPointsDelegate MethodToInvoke;
    protected bool Stopped;
    private CancellationTokenSource _loopCts;
    protected bool IsFvcFlowVolumeRealTime = isFvcFlowVolumeRealTime;

    /// <summary>
    /// Producer/consumer queue: the device event thread adds to it and the polling loop takes from
    /// it.
    /// </summary>
    protected readonly BlockingCollection<T> Points = [];
    protected bool IsFirstFlow = true;

    protected ValneviaDevice ConnectedDevice => MainUserControlViewModel.Instance.ConnectedDevice;

    protected IChart Chart { get; } = chart;

    protected void OnNewPoint(object sender, T e)
    {
        if (IsFirstFlow && IsFvcFlowVolumeRealTime)
        {
            // Add the starting point of the curve manually.
            Points.Add((T)(object)new FlowAndVolumeArgs(0, 0));
            Points.Add(e);
            IsFirstFlow = false;
        }
        else
        {
            Points.Add(e);
        }
    }

    internal virtual void SubscribeToDeviceCallback()
    {
        Stopped = false;
        IsFirstFlow = true;
        // Cancels any earlier loop so that a second subscribe does not leave two loops draining
        // the same queue.
        _loopCts?.Cancel();
        // Each loop keeps its own token, so replacing _loopCts later does not keep an older loop
        // alive.
        var loopCts = _loopCts = new CancellationTokenSource();

        Task.Run(async () =>
        {
            while (!Stopped && !loopCts.IsCancellationRequested)
            {
                var volumesAndTimes = ProcessPoints();

                if (volumesAndTimes.Count > 0)
                {
                    // Invoke blocks the loop until the chart update finishes on the UI thread, so
                    // batches reach the chart in order.
                    Application.Current.Dispatcher.Invoke(() => 
                    { 
                        MethodToInvoke(volumesAndTimes);
                    });
                }

                await Task.Delay(30);
            }

            // Push the points that arrived after the last cycle.
            var remainingPoints = ProcessPoints();
            if (remainingPoints.Count > 0)
            {
                Application.Current.Dispatcher.Invoke(() => MethodToInvoke(remainingPoints));
            }
        });
    }

    private List<T> ProcessPoints()
    {
        var list = new List<T>();

        // Takes only what is queued at this moment; points that arrive later go into the next
        // batch.
        while (Points.Count > 0)
        {
            if (Points.TryTake(out var point))
            {
                list.Add(point);
            }
        }

        return list;
    }

    internal virtual void UnsubscribeToDeviceCallback()
    {
        Stopped = true;
        _loopCts?.Cancel();
    }

    protected delegate void AddPointsDelegate(List<T> points);
}
