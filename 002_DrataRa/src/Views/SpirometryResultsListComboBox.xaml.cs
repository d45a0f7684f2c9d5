/*
 * Code-behind adding only its own XAML markup to BaseResultsSessionComboBox.
 */
namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SpirometryResultsListComboBox.xaml
    /// </summary>
    public partial class SpirometryResultsListComboBox : BaseResultsSessionComboBox
    {
        public SpirometryResultsListComboBox() : base()
        {
            // Runs after the base constructor has finished.
            this.InitializeComponent();
        }
    }
}
