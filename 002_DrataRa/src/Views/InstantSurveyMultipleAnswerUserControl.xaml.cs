/*
 * Code-behind for a multiple-answer survey view that only builds its XAML-defined layout, leaving
 * behaviour to the markup and DesertUserControl.
 */
using System.Windows.Controls;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para InstantSurveyMultipleAnswerUserControl.xaml
    /// </summary>
    public partial class InstantSurveyMultipleAnswerUserControl : DesertUserControl
    {
        public InstantSurveyMultipleAnswerUserControl()
        {
            InitializeComponent();
        }
    }
}
