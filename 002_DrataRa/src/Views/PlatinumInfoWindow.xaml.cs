/*
 * Window owned by the main window and sized to its current rendered width and height, whose view
 * model is given the window itself as a constructor argument.
 */
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for PlatinumInfoWindow.xaml
    /// </summary>
    public partial class PlatinumInfoWindow : Window
    {
        /// <summary>
        /// PlatinumInfoWindow c-tor.
        /// </summary>
        public PlatinumInfoWindow()
        {
            InitializeComponent();

            Owner = MainWindow.Instance;

            Width = Owner.ActualWidth;
            Height = Owner.ActualHeight;

            DataContext = new PlatinumInfoWindowViewModel(this);
        }
    }
}
