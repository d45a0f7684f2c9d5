namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for ParametersChoiceStep.xaml
    /// </summary>
    public partial class ParametersChoiceStep : DesertUserControl
    {
        public ParametersChoiceStep()
        {
            InitializeComponent();
        }
    }
}
