/*
 * Hosts a window whose popup area receives content and whose first activation starts a
 * TurbineDatFile import through ImportDatabaseChoiceViewModel on the dispatcher. Two flags are
 * shared: _isAlreadyActivated tells the first activation from later ones, and _isContentLoaded is
 * set by the window's Loaded handler or by the view model's loaded event. A later activation waits
 * 1.5 seconds and shuts the application down if content has still not loaded, and ClosePopup shuts
 * it down once content has loaded.
 */
using System;
using System.Threading.Tasks;
using DrataRa;
using DrataRa.Services;
using System.Windows;
using DrataRa.Enums;
using DrataRa.ViewModels;
using DrataRa.Helper.Utilities;


namespace SylaFen
{
    public partial class MainWindow : Window, IMainWindow
    {
        private bool _isContentLoaded = false;
        private bool _isAlreadyActivated = false;

        public MainWindow()
        {
            InitializeComponent();
            // Called before Activated is hooked, so the import started in OnActivated cannot begin
            // until this returns.
            MigrationUtility.WaitForMigrationCompletion();
            PopupUtility.SetMainWindow(this);
            Activated += OnActivated;
        }
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {

            Application.Current.Shutdown();
        }

        public void ShowPopup(FrameworkElement content, PopupType popupType)
        {
            PopupControl.Content = content;
        }

        public void ClosePopup()
        {
            if (_isContentLoaded)
            {
                Application.Current.Shutdown();
            }
        }

        private void OnActivated(object? sender, EventArgs e)
        {

            if (!_isAlreadyActivated)
            {
                var importFileViewModel = new ImportDatabaseChoiceViewModel();
                importFileViewModel.OnImportComponentLoadedFor32BitImporter += (_, _) => _isContentLoaded = true;
                // Queued rather than called directly, so the import runs after the current
                // activation handler has finished.
                Application.Current.Dispatcher.BeginInvoke(importFileViewModel.ImportFile, ImportFileType.TurbineDatFile);
                _isAlreadyActivated = true;
            }
            else
            {
                Application.Current.Dispatcher.BeginInvoke(async () =>
                {
                    await Task.Delay(1500);
                    // check if onloaded event is triggered in this time,
                    // if not, close window
                    if (!_isContentLoaded)
                    {
                        Close();
                        Application.Current.Shutdown();
                    }
                });
            }
        }

        private async Task CloseWindow()
        {
            await Task.Delay(1500);
            // check if onloaded event is triggered in this time,
            // if not, close window
            if (!_isContentLoaded)
            {
                Close();
                Application.Current.Shutdown();
            }
        }


        //this event is necessary to avoid if valnevia is blocked at startup
        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            _isContentLoaded = true;
        }
    }
}
