// A command that runs an asynchronous task: it can't run again while the task runs (nor when canExecute says no),
// and raises CanExecuteChanged when the task starts and ends. Touches no WPF type.
using System.Windows.Input;

namespace ValneviaWpfUtilities;

public class AsyncCommand : ICommand
{
    private readonly Func<Task> _execute;
    private readonly Func<bool> _canExecute;
    private bool _isExecuting;

    /// <param name="canExecute">Whether the command may run; null: always, when not already running.</param>
    public AsyncCommand(Func<Task> execute, Func<bool> canExecute)
    {
        _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        _canExecute = canExecute;
    }

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter) => !_isExecuting && (_canExecute?.Invoke() ?? true);

    public async void Execute(object parameter) => await ExecuteAsync();

    public async Task ExecuteAsync()
    {
        if (!CanExecute(null))
            return;

        SetExecuting(true);
        try
        {
            await _execute();
        }
        finally
        {
            SetExecuting(false);
        }
    }

    private void SetExecuting(bool isExecuting)
    {
        _isExecuting = isExecuting;
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
