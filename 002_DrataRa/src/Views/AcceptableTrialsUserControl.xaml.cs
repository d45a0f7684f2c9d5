namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para AcceptableTrialsUserControl.xaml
    /// </summary>
    public partial class AcceptableTrialsUserControl
    {
        public AcceptableTrialsUserControl()
        {
            InitializeComponent();
        }
    }
}
