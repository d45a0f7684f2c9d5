/*
 * Code-behind for a DesertUserControl; its view exists only in XAML, so the constructor just loads
 * it.
 */
namespace DrataRa.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SpirometryResultsDetails.xaml
    /// </summary>
    public partial class SpirometryResultsDetails : DesertUserControl
    {

        public SpirometryResultsDetails()
        {
            this.InitializeComponent();
        }
    }
}
