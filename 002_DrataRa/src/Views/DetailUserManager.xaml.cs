// Row of the users list: the user's initial, name and role, with a delete (left) and a modify (right) button.
using System.Windows;
using System.Windows.Input;

namespace DrataRa.Views;

public partial class DetailUserManager : DesertUserControl
{
    /// <summary>
    /// The three texts default to an empty string, so unbound labels show nothing rather than null.
    /// </summary>
    public static readonly DependencyProperty UserNameTextProperty = DependencyProperty.Register(nameof(UserNameText), typeof(string), typeof(DetailUserManager), new PropertyMetadata(""));
    public static readonly DependencyProperty UserNameInitialTextProperty = DependencyProperty.Register(nameof(UserNameInitialText), typeof(string), typeof(DetailUserManager), new PropertyMetadata(""));
    public static readonly DependencyProperty UserRoleTextProperty = DependencyProperty.Register(nameof(UserRoleText), typeof(string), typeof(DetailUserManager), new PropertyMetadata(""));
    /// <summary>
    /// The font size of both buttons defaults to 14 and is stored as an int, so a XAML value must
    /// be a whole number.
    /// </summary>
    public static readonly DependencyProperty ButtonsFontSizeProperty = DependencyProperty.Register(nameof(ButtonsFontSize), typeof(int), typeof(DetailUserManager), new PropertyMetadata(14));
    /// <summary>
    /// Both buttons start enabled. A page disables one by binding these properties, for example to
    /// forbid deleting the current user.
    /// </summary>
    public static readonly DependencyProperty LeftButtonIsEnabledProperty = DependencyProperty.Register(nameof(LeftButtonIsEnabled), typeof(bool), typeof(DetailUserManager), new PropertyMetadata(true));
    public static readonly DependencyProperty RightButtonIsEnabledProperty = DependencyProperty.Register(nameof(RightButtonIsEnabled), typeof(bool), typeof(DetailUserManager), new PropertyMetadata(true));
    /// <summary>
    /// The command properties have no metadata, so they default to null until a page binds them.
    /// </summary>
    public static readonly DependencyProperty LeftButtonCommandProperty = DependencyProperty.Register(nameof(LeftButtonCommand), typeof(ICommand), typeof(DetailUserManager));
    /// <summary>
    /// The parameter travels with its command, which lets one shared command on the page tell rows
    /// apart, for example by passing the row's user.
    /// </summary>
    public static readonly DependencyProperty LeftButtonCommandParameterProperty = DependencyProperty.Register(nameof(LeftButtonCommandParameter), typeof(object), typeof(DetailUserManager));
    /// <summary>
    /// The right button has its own command and parameter, independent of the left one.
    /// </summary>
    public static readonly DependencyProperty RightButtonCommandProperty = DependencyProperty.Register(nameof(RightButtonCommand), typeof(ICommand), typeof(DetailUserManager));
    public static readonly DependencyProperty RightButtonCommandParameterProperty = DependencyProperty.Register(nameof(RightButtonCommandParameter), typeof(object), typeof(DetailUserManager));

    /// <summary>
    /// Only InitializeComponent runs here, so the row's behaviour comes entirely from what the page
    /// binds to these properties.
    /// </summary>
    public DetailUserManager()
    {
        InitializeComponent();
    }

    /// <summary>
    /// These wrappers only forward to GetValue and SetValue, because WPF bindings bypass them.
    /// </summary>
    public string UserNameText { get => (string)GetValue(UserNameTextProperty); set => SetValue(UserNameTextProperty, value); }
    public string UserNameInitialText { get => (string)GetValue(UserNameInitialTextProperty); set => SetValue(UserNameInitialTextProperty, value); }
    public string UserRoleText { get => (string)GetValue(UserRoleTextProperty); set => SetValue(UserRoleTextProperty, value); }
    public int ButtonsFontSize { get => (int)GetValue(ButtonsFontSizeProperty); set => SetValue(ButtonsFontSizeProperty, value); }
    /// <summary>
    /// This reads the left button's enabled flag, which a page sets to block that row's left
    /// action.
    /// </summary>
    public bool LeftButtonIsEnabled { get => (bool)GetValue(LeftButtonIsEnabledProperty); set => SetValue(LeftButtonIsEnabledProperty, value); }
    public bool RightButtonIsEnabled { get => (bool)GetValue(RightButtonIsEnabledProperty); set => SetValue(RightButtonIsEnabledProperty, value); }
    /// <summary>
    /// This returns whatever command the page bound, or null when it bound none.
    /// </summary>
    public ICommand LeftButtonCommand { get => (ICommand)GetValue(LeftButtonCommandProperty); set => SetValue(LeftButtonCommandProperty, value); }
    public object LeftButtonCommandParameter { get => GetValue(LeftButtonCommandParameterProperty); set => SetValue(LeftButtonCommandParameterProperty, value); }
    /// <summary>
    /// The right command follows the same pattern as the left one, with its own separate parameter.
    /// </summary>
    public ICommand RightButtonCommand { get => (ICommand)GetValue(RightButtonCommandProperty); set => SetValue(RightButtonCommandProperty, value); }
    public object RightButtonCommandParameter { get => GetValue(RightButtonCommandParameterProperty); set => SetValue(RightButtonCommandParameterProperty, value); }
}
