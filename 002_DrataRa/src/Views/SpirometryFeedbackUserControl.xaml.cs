using System.Windows.Controls;
using System.Windows.Markup;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para SpirometryFeedbackUserControl.xaml
    /// </summary>
    public partial class SpirometryFeedbackUserControl : DesertUserControl
    {
        public SpirometryFeedbackUserControl()
        {
            InitializeComponent();
        }
    }
}
