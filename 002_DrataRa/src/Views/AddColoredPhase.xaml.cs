// Window that asks for a new oximetry phase: its description and its colour; OnSave hands the phase to the chart.
using System.Windows;
using System.Windows.Input;
using BradeRio;

namespace DrataRa.Views;

public partial class AddColoredPhase : Window
{
    public EventHandler<OxiPhase> OnSave { get; set; }

    public AddColoredPhase()
    {
        InitializeComponent();
        PhaseColor.ItemsSource = new[] { "#FF2196F3", "#FF4CAF50", "#FFFF9800", "#FF9C27B0", "#FFF44336", "#FF795548" };
        PhaseColor.SelectedIndex = 0;
    }

    private void SaveButton_MouseUp(object sender, MouseButtonEventArgs e)
    {
        if (!string.IsNullOrWhiteSpace(PhaseDescription.Text))
        {
            OnSave?.Invoke(this, new OxiPhase { Description = PhaseDescription.Text.Trim(), Color = PhaseColor.SelectedItem as string });
        }
        Close();
    }

    private void CancelButton_MouseUp(object sender, MouseButtonEventArgs e)
    {
        Close();
    }
}
