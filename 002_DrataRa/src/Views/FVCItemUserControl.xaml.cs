/*
 * Code-behind for a history list item that exposes two dependency properties, check visibility and
 * item background, so parent bindings can style each item. The constructor only loads the layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrataRa.Enums;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for FVCItemUserControl.xaml
    /// </summary>
    public partial class FVCItemUserControl : DesertUserControl
    {
        /// <summary>
        /// Defaults to Visible, so the check is shown unless a binding sets it otherwise.
        /// </summary>
        public static readonly DependencyProperty IsCheckVisibleProperty =
            DependencyProperty.Register("IsCheckVisible", typeof(Visibility), typeof(FVCItemUserControl), new PropertyMetadata(Visibility.Visible));

        public Visibility IsCheckVisible
        {
            get { return (Visibility)GetValue(IsCheckVisibleProperty); }
            set { SetValue(IsCheckVisibleProperty, value); }
        }

        /// <summary>
        /// Every instance shares this default through the metadata; Brushes.Transparent is frozen,
        /// which makes that sharing allowed.
        /// </summary>
        private static readonly Brush defaultBackground = Brushes.Transparent;
        public static readonly DependencyProperty ItemBackgroundProperty =
            DependencyProperty.Register("ItemBackground", typeof(Brush), typeof(FVCItemUserControl), new PropertyMetadata(defaultBackground));
        public Brush ItemBackground
        {
            get { return (Brush)GetValue(ItemBackgroundProperty); }
            set { SetValue(ItemBackgroundProperty, value); }
        }

        public FVCItemUserControl()
        {
            InitializeComponent();
        }
    }
}
