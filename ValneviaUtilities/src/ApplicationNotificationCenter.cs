// Lets parts of the program take part in its closing: synchronous handlers of the closing event, and asynchronous
// tasks that the closing awaits. Touches no WPF type.
namespace ValneviaUtilities;

public static class ApplicationNotificationCenter
{
    private static readonly object _lock = new();
    private static readonly List<Func<Task>> _closingTasks = [];
    private static event EventHandler _applicationClosing;

    /// <summary>Adds (subscribe true) or removes (false) a handler of the closing event.</summary>
    public static void SubscribeOnApplicationClosing(EventHandler handler, bool subscribe)
    {
        lock (_lock)
        {
            if (subscribe)
                _applicationClosing += handler;
            else
                _applicationClosing -= handler;
        }
    }

    public static void AddOnApplicationClosingAsyncTask(Func<Task> task)
    {
        lock (_lock)
            _closingTasks.Add(task);
    }

    public static void RemoveOnApplicationClosingAsyncTask(Func<Task> task)
    {
        lock (_lock)
            _closingTasks.Remove(task);
    }

    /// <summary>Raises the closing event for its handlers.</summary>
    public static void ApplicationClosing()
    {
        EventHandler handlers;
        lock (_lock)
            handlers = _applicationClosing;
        handlers?.Invoke(null, EventArgs.Empty);
    }

    /// <summary>
    /// Awaits each registered closing task in the order they were added; each runs once, as the list is emptied first.
    /// A failing task does not stop the others.
    /// </summary>
    /// <returns>True when every task completed without error.</returns>
    public static async Task<bool> ApplicationClosingAsync()
    {
        Func<Task>[] tasks;
        lock (_lock)
        {
            tasks = [.. _closingTasks];
            _closingTasks.Clear();
        }

        bool allCompleted = true;
        foreach (var task in tasks)
        {
            try
            {
                await task();
            }
            catch (Exception)
            {
                allCompleted = false;
            }
        }
        return allCompleted;
    }
}
