// User agreement shown at first start: accepting closes it with true; the improvement programme is a separate choice.
using System.Windows;

namespace DrataRa.Views.UserAgreement;

public partial class UserAgreementWindow : Window
{
    public UserAgreementWindow()
    {
        InitializeComponent();
    }

    /// <summary>Whether the user agreed to take part in the improvement programme.</summary>
    public bool ProgramParticipationAccepted => participationCheck.IsChecked == true;

    private void Accept_Click(object sender, RoutedEventArgs e) => DialogResult = true;

    private void Decline_Click(object sender, RoutedEventArgs e) => DialogResult = false;
}
