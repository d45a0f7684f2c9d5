/*
 * Code-behind for the rating control; it only loads its XAML layout and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for RatingUserControl.xaml
    /// </summary>
    public partial class RatingUserControl : DesertUserControl
    {
        public RatingUserControl()
        {
            InitializeComponent();
        }

    }
}
