/*
 * Code-behind for a DesertUserControl; all layout and bindings live in the companion XAML.
 */
namespace DrataRa.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ArtiQUserControl.xaml
    /// </summary>
    public partial class ArtiQUserControl : DesertUserControl
    {
        public ArtiQUserControl()
        {
            // Loads that markup into this instance.
            this.InitializeComponent();
        }
    }
}
