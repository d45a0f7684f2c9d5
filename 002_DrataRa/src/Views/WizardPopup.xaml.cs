/*
 * Runs the export wizard popup. The constructor creates a fresh ExportViewModel, stores it in a
 * static property and uses it as DataContext. Escape (delivered through the key event passed to
 * the base class), the close rectangle and the hiding of the executing step all lead to
 * CloseProcedure, which closes the popup and then disposes the control. The first time the date
 * step appears, both date pickers are bounded by the range the view model computes. Dispose
 * releases the shared view model only once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.ViewModels;
using DrataRa.Services;
using DrataRa.Properties;

namespace DrataRa.Views
{
    public partial class WizardPopup : DesertUserControl, IDisposable
    {
        /// <summary>
        /// Static, so every instance shares it, and each new wizard replaces the previous one's
        /// model.
        /// </summary>
        public static ExportViewModel? ViewModel { get; set; }
        public static ExecuteExportViewModel? DownnLoadViewModel { get; set; }
        public WizardPopup() : base(DesertEvent.KeyPressed)
        {
            InitializeComponent();
            ViewModel = new ExportViewModel();
            DataContext = ViewModel;
            // Hidden rather than Collapsed, so the details panel keeps its layout space.
            executingExportStep.spExportDetails.Visibility = Visibility.Hidden;
        }

        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            if (appEvent == DesertEvent.KeyPressed)
            {
                // The sender is null because the key comes through the application event path, not
                // a routed event. For KeyPressed, the parameter must be a KeyEventArgs or the cast
                // throws.
                OnKeyPressed(null, (KeyEventArgs)parameter);
            }
        }

        private void OnKeyPressed(object? sender, KeyEventArgs e)
        {
            // Escape is ignored while a message box is showing, so it does not also close the
            // wizard.
            if (e.Key == Key.Escape && !ValneviaMessageBox.Instance.IsShown())
            {
                CloseProcedure();
            }
        }

        public event EventHandler<MouseButtonEventArgs>? Close;
        protected virtual void OnClosing(MouseButtonEventArgs e)
        {
            Close?.Invoke(this, e);
        }

        private void CloseRectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseProcedure();
        }

        private void CloseProcedure()
        {
            // The popup is closed before disposal, so the view model is released only after the UI
            // is gone.
            PopupUtility.ClosePopup(false);
            Dispose();
        }
        private void PatientsAndTestsChoiceStep_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // Null bounds mark the step as not yet initialised, so later showings keep the
                // user's choices. If the view model returns null for both dates, this block runs
                // again every time the step is shown.
                if (patientsAndTestsChoiceStep.dpDateFrom.DisplayDateStart == null && patientsAndTestsChoiceStep.dpDateFrom.DisplayDateEnd == null)
                {
                    var (from, to) = ViewModel!.InitializePatientsAndSessionsChoiceStep(ViewModel.AllSessions);
                    patientsAndTestsChoiceStep.dpDateFrom.DisplayDateStart = from;
                    patientsAndTestsChoiceStep.dpDateTo.DisplayDateStart = from;
                    // Falls back to today when there are no sessions to bound the range.
                    patientsAndTestsChoiceStep.dpDateFrom.DisplayDate = (from != null) ? from.Value : DateTime.Today;
                    patientsAndTestsChoiceStep.dpDateFrom.DisplayDateEnd = to;
                    patientsAndTestsChoiceStep.dpDateTo.DisplayDateEnd = to;
                    patientsAndTestsChoiceStep.dpDateTo.DisplayDate = (to != null) ? to.Value : DateTime.Today;

                    patientsAndTestsChoiceStep.dpDateFrom.SelectedDate = ViewModel.Info.SelectedMinDateTime;
                    patientsAndTestsChoiceStep.dpDateTo.SelectedDate = ViewModel.Info.SelectedMaxDateTime;
                    patientsAndTestsChoiceStep.lvExportingItems.ItemsSource = ViewModel.Info.ExportingItems;
                }
            }
        }
        protected virtual void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls do nothing, since more than one close path
            // can reach it.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    ViewModel?.Dispose();
                    if (DownnLoadViewModel != null)
                    {
                        // Only the static reference is dropped; this model is not disposed here.
                        DownnLoadViewModel = null;
                    }
                }
                _disposedValue = true;
            }
        }
        #region IDisposable support
        private bool _disposedValue = false;
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion
        private void executingExportStep_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                wizardMainBorder.Visibility = Visibility.Hidden;
                executingExportStep.tbExportState.Text = ExportResources.FinalStep_StartingSentence;
            }
            else
            {
                // Hiding the executing step ends the wizard.
                CloseProcedure();
            }
        }
    }
}
