// Window editing the custom oximetry phases (DataContext: EditCustomPhasesViewModel).
using System.Windows;

namespace DrataRa.Views.OximetryExam.Results;

public partial class EditCustomPhasesControl : Window
{
    public EditCustomPhasesControl()
    {
        InitializeComponent();
    }
}
