/*
 * Shows an instant survey and swaps its content area whenever the view model raises a view event.
 * Each event creates a new answer control. Single-choice and multi-choice questions both use
 * InstantSurveyMultipleAnswerUserControl.
 */
using System.Windows;
using System.Windows.Controls;


namespace DrataRa.Views
{
    public partial class InstantSurveyUserControl : DesertUserControl
    {
        public InstantSurveyUserControl()
        {
            InitializeComponent();
            // Created directly here rather than resolved from the dependency injector, so each
            // control has its own view model.
            var viewModel = new ViewModels.InstantSurveyViewModel();
            this.DataContext = viewModel;

            viewModel.OnSingleChoiceView += () => { this.ChangeContent(new InstantSurveyMultipleAnswerUserControl()); };
            viewModel.OnMultiChoiceView += () => { this.ChangeContent(new InstantSurveyMultipleAnswerUserControl()); };
            viewModel.OnOpenAnswerView += () => { this.ChangeContent(new InstantSurveyOpenAnswerUserControl()); };
            viewModel.OnRatingView += () => { this.ChangeContent(new InstantSurveyrRatingUserControl()); };
        }


        private void ChangeContent(DesertUserControl control)
        {
            mainContent.Content = control;
        }
    }
}
