using System;
using System.Threading;
using System.Threading.Tasks;

namespace ZendeRio;

/// <summary>
///     extracted from https://stackoverflow.com/a/5097066/2335962
///     Intentionally avoid using <see cref="Task.WaitAll" /> as it can cause deadlocks
///     rather than avoid any potential UWP compatibility issues.
///     Also... we want to see exceptions.
/// </summary>
public static class AsyncHelper
{
    private static readonly TaskFactory _myTaskFactory = new(CancellationToken.None, TaskCreationOptions.None,
        TaskContinuationOptions.None, TaskScheduler.Default);

    public static TResult RunSync<TResult>(Func<Task<TResult>> func)
    {
        return _myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
    }

    public static void RunSync(Func<Task> func)
    {
        _myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
    }
}
