// Settings of a Dortario interoperability connection (DataContext: DortarioConnectionViewModel, loaded with the connection).
using System.Windows;
using System.Windows.Controls;
using DrataRa.ViewModels.Interoperability;

namespace DrataRa.Views.Interoperability;

public partial class DortarioConnectionUserControl : DesertUserControl
{
    public DortarioConnectionUserControl(int interoperabilityConnectionId = 0)
    {
        InitializeComponent();
        // The view model comes from the container and is kept in a field, so that the password
        // handler can reach it.
        viewModel = DrataRaDependencyInjector.Instance.Resolve<DortarioConnectionViewModel>();
        DataContext = viewModel;
        // Loading waits for Loaded and passes the connection id as given, including the default of
        // 0.
        Loaded += async (a, b) => await viewModel.Load(interoperabilityConnectionId);
    }

    private readonly DortarioConnectionViewModel viewModel;

    private void PasswordChanged(object sender, RoutedEventArgs e)
    {
        // PasswordBox.Password cannot be bound in XAML, so each change is copied by hand into
        // ServerPassword.
        if (sender is PasswordBox box)
            viewModel.ServerPassword = box.Password;
    }
}
