/*
 * Popup that shows one second opinion. It resolves its view model from the injector and
 * initializes it with that object before binding.
 */
using System.Windows;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SecondOpinionPopup.xaml
    /// </summary>
    public partial class SecondOpinionPopup : DesertUserControl
    {
        public SecondOpinionPopup(SyviVia.AdditionalModels.SecondOpinion secondOpinion)
        {
            InitializeComponent();
            var vm = DrataRaDependencyInjector.Instance.Resolve<ViewModels.SecondOpinionPopupViewModel>();
            vm.Initialize(secondOpinion);
            DataContext = vm;
        }
    }
}
