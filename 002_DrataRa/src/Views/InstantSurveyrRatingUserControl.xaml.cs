using System.Windows.Controls;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para InstantSurveyrRatingUserControl.xaml
    /// </summary>
    public partial class InstantSurveyrRatingUserControl : DesertUserControl
    {
        public InstantSurveyrRatingUserControl()
        {
            InitializeComponent();
        }
    }
}
