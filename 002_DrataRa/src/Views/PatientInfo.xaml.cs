/*
 * Code-behind for a one-line patient summary of age, height, weight, gender, smoking and company.
 */
namespace DrataRa.Views;
/// <summary>
/// Interaction logic for PatientInfo.xaml
/// </summary>
public partial class PatientInfo : DesertUserControl
{
    public PatientInfo()
    {
        InitializeComponent();
    }
}
