/*
 * A header control for an FVC item that offers an IsCheckVisible property and, once loaded, hides
 * its check box when the item's view model reports TrialCalculated.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    ///     Logique d'interaction pour FVCItemHeaderUserControl.xaml
    /// </summary>
    public partial class FVCItemHeaderUserControl : DesertUserControl
    {
        public static readonly DependencyProperty IsCheckVisibleProperty = DependencyProperty.Register("IsCheckVisible", typeof(Visibility), typeof(FVCItemHeaderUserControl), new PropertyMetadata(Visibility.Visible));

        public Visibility IsCheckVisible
        {
            get { return (Visibility)GetValue(IsCheckVisibleProperty); }
            set { SetValue(IsCheckVisibleProperty, value); }
        }

        public FVCItemHeaderUserControl()
        {
            InitializeComponent();

            // The check waits for Loaded rather than the constructor, so the DataContext inherited
            // from the visual tree can be read.
            Loaded += (sender, args) =>
            {
                if (DataContext != null && (DataContext as FVCItemViewModel).TrialCalculated)
                {
                    // Hidden keeps the check box's layout space, and nothing here shows it again.
                    chkChecked.Visibility = Visibility.Hidden;
                }
            };
        }

    }

}
