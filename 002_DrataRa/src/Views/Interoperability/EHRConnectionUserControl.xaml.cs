using System.Windows;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.ViewModels.Interoperability;

namespace DrataRa.Views.Interoperability
{
    public partial class EHRConnectionUserControl : DesertUserControl
    {
        private readonly EHRConnectionViewModel viewModel;

        /// <summary>
        /// A control constructor to configure Interoperability's connections
        /// </summary>
        /// <param name="interoperabilityConnectionId">This is an id of an existing interoperability (in database) id, if it is 0 will create a new one</param>
        public EHRConnectionUserControl(int interoperabilityConnectionId = 0) : base(new[] { DesertEvent.UrlSend })
        {
            InitializeComponent();
            viewModel = DrataRaDependencyInjector.Instance.Resolve<EHRConnectionViewModel>();
            DataContext = viewModel;
            Loaded += async (a, b) =>
            {
                await viewModel.Load(interoperabilityConnectionId);
            };
        }
        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.PasswordBox send = sender as System.Windows.Controls.PasswordBox;
            if (send != null)
            {
                viewModel.ServerPassword = send.Password;
            }
        }
    }
}
