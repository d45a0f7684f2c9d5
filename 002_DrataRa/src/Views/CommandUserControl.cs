// A DesertUserControl that runs its Command (with CommandParameter) when clicked, as the Desert buttons bind it.
using System.Windows;
using System.Windows.Input;
using DrataRa.Enums;

namespace DrataRa.Views;

public class CommandUserControl : DesertUserControl
{
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(CommandUserControl), new PropertyMetadata(null));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(CommandUserControl), new PropertyMetadata(null));

    /// <summary>
    /// The parameterless path passes an empty array, so such a control subscribes to no application
    /// events.
    /// </summary>
    public CommandUserControl() : this([]) { }

    /// <summary>
    /// The events go to DesertUserControl, which subscribes to them while the control is loaded.
    /// </summary>
    public CommandUserControl(params DesertEvent[] subscribedEvents) : base(subscribedEvents) { }

    public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

    /// <summary>
    /// The base class calls this on MouseLeftButtonUp. With no Command, or when CanExecute returns
    /// false for CommandParameter, the click does nothing. The same parameter is passed to both
    /// CanExecute and Execute.
    /// </summary>
    protected override void OnLeftClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        if (Command?.CanExecute(CommandParameter) == true)
            Command.Execute(CommandParameter);
    }
}
