/*
 * Popup that starts the archive import once loaded. When the view model reports OnFinish, it opens
 * DownloadDataPopup with the resulting archive. It closes itself if the process leaves
 * StartEnabled false. A device disconnection runs the view model's cancel command and reports the
 * cancellation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DrataRa.ViewModels.Device;
using DrataRa.ViewModels;
using BradeRio;
using DrataRa.Services;
using DrataRa.Enums;
using MidaVik;

namespace DrataRa.Views
{
    /// <summary>
    /// Logica di interazione per ImportDbPopup.xaml
    /// </summary>
    public partial class ImportDbPopup : DesertUserControl
    {
        public ImportDbPopup() : base(
            DesertEvent.DEVICE_DISCONNECTION)
        {
            InitializeComponent();

            // The view model is created on Loaded rather than in the constructor, so the process
            // starts only when the popup is shown. Until then DataContext is null.
            this.Loaded += async (a, b) =>
            {
                var _viewModel = new ImportArchiveViewModel();
                DataContext = _viewModel;
                _viewModel.OnFinish += (ss, ee) => PopupUtility.ShowNewPopup(new DownloadDataPopup(ee.Archive, true), PopupType.IMPORTDATABASE_POPUP);
                await _viewModel.StartProcess();

                // Once StartProcess has completed, a false StartEnabled means there is nothing to
                // import, so the popup closes itself.
                if (!_viewModel.StartEnabled)
                    PopupUtility.ClosePopup();
            };
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            // EXIT
            if (appEvent == DesertEvent.DEVICE_DISCONNECTION)
            {
                (DataContext as ImportArchiveViewModel).CancelCommand.Execute(null);
                ValneviaMessageBox.Instance.ShowErrorMessage(UserMessage.OPERATION_CANCELLED);
            }
        }

    }
}
