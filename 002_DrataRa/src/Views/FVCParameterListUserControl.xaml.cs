/*
 * Code-behind for the FVC parameter list; it only loads its XAML layout and adds no properties or
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for FVCParameterListUserControl.xaml
    /// </summary>
    public partial class FVCParameterListUserControl : DesertUserControl
    {
        public FVCParameterListUserControl()
        {
            InitializeComponent();
        }
    }
}
