/*
 * Question view for installing drivers, with its view model resolved from the dependency injector.
 */
using DrataRa.ViewModels;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for InstallDriversQuestionUserControl.xaml
/// </summary>
public partial class InstallDriversQuestionUserControl : DesertUserControl
{
    public InstallDriversQuestionUserControl()
    {
        InitializeComponent();
        DataContext = DrataRaDependencyInjector.Instance.Resolve<InstallDriversQuestionViewModel>();
    }
}
