/*
 * Code-behind for the parameter list header; it adds one check-visibility dependency property and
 * otherwise only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for FVCParameterListHeaderUserControl.xaml
    /// </summary>
    public partial class FVCParameterListHeaderUserControl : DesertUserControl
    {
        /// <summary>
        /// Unlike the item control, this defaults to Collapsed, so the check stays hidden unless a
        /// parent makes it visible.
        /// </summary>
        public static readonly DependencyProperty IsCheckVisibleProperty =
        DependencyProperty.Register("IsCheckVisible", typeof(Visibility), typeof(FVCParameterListHeaderUserControl), new PropertyMetadata(Visibility.Collapsed));

        public Visibility IsCheckVisible
        {
            get { return (Visibility)GetValue(IsCheckVisibleProperty); }
            set { SetValue(IsCheckVisibleProperty, value); }
        }

        public FVCParameterListHeaderUserControl()
        {
            InitializeComponent();
        }
    }
}
