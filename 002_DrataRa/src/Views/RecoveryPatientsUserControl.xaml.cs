/*
 * Shows the patient recovery screen, bound to a RecoveryPatientsViewModel resolved from the
 * dependency injector at construction.
 */
using System.Windows.Controls;
using DrataRa.Views;
using DrataRa.ViewModels;

namespace DrataRa.Views;

/// <summary>
///     Interaction logic for RecoveryPatientsUserControl.xaml
/// </summary>
public partial class RecoveryPatientsUserControl
{
    public RecoveryPatientsUserControl()
    {
        InitializeComponent();

        DataContext = DrataRaDependencyInjector.Instance.Resolve<RecoveryPatientsViewModel>();
    }
}
