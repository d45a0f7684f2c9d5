/*
 * Hosts the consent popup for a session; its view model comes from the dependency injector and
 * must be given the session through Initialize before it becomes the DataContext.
 */
using BradeRio;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for OmnidocConsentPopup.xaml
    /// </summary>
    public partial class OmnidocConsentPopup : DesertUserControl
    {
        /// <summary>
        /// OmnidocConsentPopup popup c-tor.
        /// </summary>
        public OmnidocConsentPopup(SessionSpiro session)
        {
            InitializeComponent();
            var viewModel = DrataRaDependencyInjector.Instance.Resolve<OmnidocConsentViewModel>();
            viewModel.Initialize(session);
            DataContext = viewModel;
        }
    }
}
