/*
 * Popup view that checks for application updates as soon as it is created and closes on Escape.
 * The base constructor subscribes it to KEY_PRESS, and OnEventChanged forwards those events to the
 * key handler.
 */
using DrataRa.Enums;
using DrataRa.ViewModels;
using System.Windows.Input;

namespace DrataRa.Views
{
    public partial class CheckUpdateUserControl : DesertUserControl
    {
        readonly CheckUpdateViewModel _viewModel;

        public CheckUpdateUserControl() : base(DesertEvent.KEY_PRESS)
        {
            InitializeComponent();
            _viewModel = new CheckUpdateViewModel();
            DataContext = _viewModel;
            // The update check is started only after the view model has been set as DataContext,
            // so its bindings can show its progress.
            System.Windows.Application.Current.Dispatcher.Invoke(() => _viewModel.CheckForUpdates());
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);
            switch (appEvent)
            {
                case DesertEvent.KEY_PRESS:
                    OnKeyPressed(null, (KeyEventArgs)parameter);
                    break;
                default:
                    break;
            }
        }

        private void OnKeyPressed(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape is ignored while IsLoading is true, so the popup stays open until the
                // check finishes.
                if (!_viewModel.IsLoading) Services.PopupUtility.ClosePopup();
            }
        }
    }
}
