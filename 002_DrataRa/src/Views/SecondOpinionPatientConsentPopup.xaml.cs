/*
 * Patient consent popup for a second opinion. It resolves its view model from the dependency
 * injector and initializes it with the given session before binding.
 */
using System.Windows;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SecondOpinionPatientConsentPopup.xaml
    /// </summary>
    public partial class SecondOpinionPatientConsentPopup : DesertUserControl
    {
        public SecondOpinionPatientConsentPopup(BradeRio.SessionSpiro session)
        {
            InitializeComponent();
            var vm = DrataRaDependencyInjector.Instance.Resolve<ViewModels.SecondOpinionPatientConsentViewModel>();
            vm.Initialize(session);
            DataContext = vm;
        }
    }
}
