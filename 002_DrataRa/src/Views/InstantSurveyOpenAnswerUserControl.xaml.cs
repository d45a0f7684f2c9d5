/*
 * Code-behind for an open-answer survey view that only builds its XAML-defined layout, leaving
 * behaviour to the markup and DesertUserControl.
 */
using System.Windows.Controls;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para InstantSurveyOpenAnswerUserControl.xaml
    /// </summary>
    public partial class InstantSurveyOpenAnswerUserControl : DesertUserControl
    {
        public InstantSurveyOpenAnswerUserControl()
        {
            InitializeComponent();
        }
    }
}
