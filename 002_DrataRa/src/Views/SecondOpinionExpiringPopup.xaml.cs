using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SecondOpinionExpiringPopup.xaml
    /// </summary>
    public partial class SecondOpinionExpiringPopup : DesertUserControl
    {
        /// <summary>
        /// SecondOpinionExpiringPopup popup c-tor.
        /// </summary>
        public SecondOpinionExpiringPopup()
        {
            InitializeComponent();
            DataContext = DrataRaDependencyInjector.Instance.Resolve<SecondOpinionExpiringViewModel>();
        }
    }
}
