namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for FileFormatChoiceStep.xaml
    /// </summary>
    public partial class FileFormatChoiceStep : DesertUserControl
    {
        public FileFormatChoiceStep()
        {
            InitializeComponent();
        }
    }
}
