// A command that runs an action; it can always run. Touches no WPF type.
using System.Windows.Input;

namespace ValneviaWpfUtilities;

public class SimpleCommand : ICommand
{
    private readonly Action _execute;

    public SimpleCommand(Action execute) => _execute = execute ?? throw new ArgumentNullException(nameof(execute));

    public SimpleCommand(Func<Task> execute) : this(() => { _ = execute(); }) { }

    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => _execute();
}
