// Runs work on the main (WPF dispatcher) thread. Where no WPF application runs (PresentationFramework not loaded, as in
// tests), the work runs on the calling thread.
using System.Windows;

namespace ValneviaUtilities;

public static class AsyncUtility
{
    public static Task DoOnMainThread(Action action)
    {
        if (!IsWpfLoaded())
        {
            action();
            return Task.CompletedTask;
        }
        return WpfDispatch(action);
    }

    public static Task DoOnMainThread(Func<Task> action)
        => IsWpfLoaded() ? WpfDispatch(action) : action();

    private static bool IsWpfLoaded()
        => AppDomain.CurrentDomain.GetAssemblies().Any(a => a.GetName().Name == "PresentationFramework");

    private static Task WpfDispatch(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
        {
            action();
            return Task.CompletedTask;
        }
        return dispatcher.InvokeAsync(action).Task;
    }

    private static Task WpfDispatch(Func<Task> action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null || dispatcher.CheckAccess())
            return action();
        return dispatcher.InvokeAsync(action).Task.Unwrap();
    }
}
