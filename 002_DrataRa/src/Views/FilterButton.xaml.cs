/*
 * Code-behind for a filter toggle whose look follows its selection state. A change of IsSelected
 * swaps the background and text brushes between the primary brush with white text and white with
 * the fifth system brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for FilterButton.xaml
    /// </summary>
    public partial class FilterButton : BaseDesertSecondaryMenuButton
    {

        static FilterButton()
        {
            // Overriding the metadata here, in the static constructor, ties the callback to
            // FilterButton alone before any instance exists; the default stays false.
            IsSelectedProperty.OverrideMetadata(typeof(FilterButton), new PropertyMetadata(false, OnSelectedChange));
        }

        static void OnSelectedChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterButton button = d as FilterButton;
            if (button != null)
            {
                if (e.NewValue is bool isSelected)
                {
                    if (isSelected)
                    {
                        button.ButtonBackground = ResourcesUtility.PrimaryBrush;
                        button.ButtonTextForeground = Brushes.White;
                    }
                    else
                    {
                        button.ButtonBackground = Brushes.White;
                        button.ButtonTextForeground = ResourcesUtility.FifthSystemBrush;
                    }
                }
            }
        }


        public FilterButton()
        {
            InitializeComponent();
        }


    }
}
