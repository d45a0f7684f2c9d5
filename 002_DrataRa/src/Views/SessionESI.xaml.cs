/*
 * Draws one session entry as a selectable card. It shows an ESI score bar whose width is the
 * score's share of a 0–10 scale, and a border whose colour follows selection and mouse hover.
 * Values come in through dependency properties, so XAML can bind them. The bar is sized once, when
 * the control loads, from the grid sizes at that moment. Selection changes go through a static
 * property callback that recolours the border, while the mouse handlers style only unselected
 * cards.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DrataRa.Properties;

namespace DrataRa.Views
{
    public partial class SessionESI
    {
        public int Index
        {
            get => (int)GetValue(IndexProperty);
            set => SetValue(IndexProperty, value);
        }

        public DateTime Date
        {
            get => (DateTime)GetValue(DateProperty);
            set => SetValue(DateProperty, value);
        }

        public double EsiNote
        {
            get => (double)GetValue(EsiNoteProperty);
            set => SetValue(EsiNoteProperty, value);
        }

        public double ObstructionNote
        {
            get => (double)GetValue(ObstructionNoteProperty);
            set => SetValue(ObstructionNoteProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public string ObstructionInterpretation
        {
            get => (string)GetValue(ObstructionInterpretationProperty);
            set => SetValue(ObstructionInterpretationProperty, value);
        }

        public SessionESI()
        {
            InitializeComponent();
            // Sizing waits for Loaded because ActualWidth and ActualHeight stay zero until layout
            // has run, so sizing in the constructor would give zero-sized rectangles.
            Loaded += SessionESI_Loaded;
        }

        private void SessionESI_Loaded(object sender, RoutedEventArgs e)
        {
            // The score is read as out of 10: with EsiNote 7.5 and a grid 200 wide, the bar is 150
            // wide, and values above 10 give a bar wider than the grid.
            rectangle.Width = ParentGrid.ActualWidth * (EsiNote / 10);
            rectangle.Height = ParentGrid.ActualHeight / 3;
            rectangle2.Height = ParentGrid.ActualHeight / 3;
            rectangleNote.Height = FirstParentGrid.ActualHeight / 2;
            rectangleNote.Width = FirstParentGrid.ActualWidth / 15;
        }

        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register(
            nameof(Index), typeof(int), typeof(SessionESI),
            new PropertyMetadata(0));

        public static readonly DependencyProperty DateProperty = DependencyProperty.Register(
            nameof(Date), typeof(DateTime), typeof(SessionESI),
            new PropertyMetadata(propertyChangedCallback: null));

        public static readonly DependencyProperty EsiNoteProperty = DependencyProperty.Register(
            nameof(EsiNote), typeof(double), typeof(SessionESI),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty ObstructionNoteProperty = DependencyProperty.Register(
            nameof(ObstructionNote), typeof(double), typeof(SessionESI),
            new PropertyMetadata(0.0));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(SessionESI),
            new PropertyMetadata(false, IsSelectedPropertyChanged));

        public static readonly DependencyProperty ObstructionInterpretationProperty = DependencyProperty.Register(
            nameof(ObstructionInterpretation), typeof(string), typeof(SessionESI),
            new PropertyMetadata(""));

        private static void IsSelectedPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is SessionESI sessionESI)
            {
                // Both branches clear the background, so a gray hover fill is dropped whenever
                // selection changes, and only the border colour tells the two states apart.
                if (e.NewValue is bool newValue && newValue)
                {
                    sessionESI.testborder.BorderBrush = Brushes.Blue;
                    sessionESI.testborder.Background = Brushes.Transparent;
                }
                else
                {
                    sessionESI.testborder.BorderBrush = Brushes.Gray;
                    sessionESI.testborder.Background = Brushes.Transparent;
                }
            }
        }

        private void MainBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            // Selected cards keep their blue border, so hover styling applies only to unselected
            // ones, yet every card shows the hand cursor.
            if (!IsSelected)
            {
                testborder.BorderBrush = Brushes.Blue;
                // FindResource throws if no resource with this key is found in the element tree or
                // the application resources.
                testborder.Background = (Brush)FindResource("BackgroundGrayBush");
            }

            Mouse.OverrideCursor = Cursors.Hand;
        }

        private void MainBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsSelected)
            {
                testborder.BorderBrush = Brushes.Gray;
                testborder.Background = Brushes.Transparent;
            }

            // OverrideCursor applies to the whole application, so it must be cleared here or the
            // hand would remain after the pointer leaves.
            Mouse.OverrideCursor = null;
        }
    }
}
