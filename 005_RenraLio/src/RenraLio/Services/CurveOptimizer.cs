/*
 * Buffers (x, y) points in a concurrent collection and hands them in batches to the chart on the
 * main thread, using one background thread. The first AddPoint starts that thread, and each later
 * call signals the wait handle so the loop wakes early instead of sleeping a full cycle. Each
 * cycle drains the collection, posts the batch to chart.AddPoints for the configured line type,
 * then waits up to threadCycleDurationMilliseconds. Stop ends the loop, after which the thread
 * flushes what is left and disposes the handle.
 */
using System.Collections.Concurrent;
using RenraLio.Interfaces;
using ValneviaUtilities;

namespace RenraLio.Services
{
    public class CurveOptimizer
    {
        public CurveOptimizer(IChart chart, int lineType)
        {
            this.chart = chart;
            this.lineType = lineType;
        }

        public CurveOptimizer(IChart chart, int lineType, int threadCycleDurationMilliseconds) 
            : this(chart, lineType)
        {
            this.threadCycleDurationMilliseconds = threadCycleDurationMilliseconds;
        }

        public void AddPoint(double x, double y)
        {
            // Counts every point ever added; it is never reduced when batches are pushed to the
            // chart.
            PointsCount++;
            EnsureTaskStarted();
            curvePoints.Add((x, y));
        }

        public int PointsCount { get; private set; }

        public void Stop()
        {
            _stopped = true;
        }

        private void EnsureTaskStarted()
        {
            if (!_started)
            {
                _started = true;

                // Start independent thread that pushes the collected points to the chart.
                new Thread(() =>
                {
                    while (!_stopped)
                    {
                        // Resetting before the drain means a Set from AddPoint during the drain
                        // leaves the handle signalled, so the next wait returns at once and the
                        // new point is picked up.
                        waitHandle.Reset();

                        // Copy all currently available points to a local list...
                        var copyOfCurvePoints = new List<(double v1, double v2)>();
                        while (curvePoints.TryTake(out var tuple))
                            copyOfCurvePoints.Add((tuple.Item1, tuple.Item2));

                        // ...and refresh the chart on the GUI thread.
                        if (copyOfCurvePoints.Count > 0)
                            AsyncUtility.DoOnMainThread(() => 
                                chart.AddPoints(lineType, copyOfCurvePoints));

                        // Wait until new points arrive (or at most one cycle duration).
                        waitHandle.WaitOne(threadCycleDurationMilliseconds);
                    }

                    // Push points that arrived after the last cycle.
                    var remainingPoints = new List<(double v1, double v2)>();
                    while (curvePoints.TryTake(out var remaining))
                        remainingPoints.Add((remaining.Item1, remaining.Item2));
                    if (remainingPoints.Count > 0)
                        AsyncUtility.DoOnMainThread(() =>
                            chart.AddPoints(lineType, remainingPoints));

                    // Disposed only after the final flush, once no further cycle will wait on it.
                    waitHandle.Dispose();
                }).Start();
            }
            else
            {
                waitHandle.Set();
            }
        }

        private readonly IChart chart;
        private readonly int lineType;
        private bool _stopped = false;
        private bool _started = false;
        private readonly EventWaitHandle waitHandle = new ManualResetEvent(false);
        /// <summary>
        /// Default cycle of 30 ms; the three-argument constructor replaces it.
        /// </summary>
        private readonly int threadCycleDurationMilliseconds = 30;
        private readonly BlockingCollection<(double, double)> curvePoints = new BlockingCollection<(double, double)>();
    }
}
