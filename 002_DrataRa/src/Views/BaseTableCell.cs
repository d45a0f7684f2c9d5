/*
 * Base cell of a SpirometryResultsTable. Hovering highlights the cell's row. Clicking selects the
 * cell's whole column and the matching headers, then clears IsSelected on every table trial value.
 * IsSelected records whether the column highlight is on, so hover changes never overwrite a
 * selected background.
 */
using BradeRio;
using ValneviaUtilities.Visual;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Input;
using DrataRa.Interfaces.Views;
using DrataRa.ViewModels;
using SymeTro.Utility;

namespace DrataRa.Views
{
    public class BaseTableCell : DesertUserControl, IParameterTableCell
    {
        private SpirometryResultsTable _table;

        protected static Brush SelectedColumnBackground { get; } = ResourcesUtility.FirstSystemBrush;
        protected static Brush SelectedCellBackground { get; } = ResourcesUtility.FirstSystemBrush;

        protected static SolidColorBrush MouseOverBackground { get; } = Brushes.Transparent;

        protected static SolidColorBrush DisabledBackground { get; } = new SolidColorBrush(Colors.LightGray)
        { Opacity = 0.2 };

        /// <summary>
        /// Row and Column read the Grid attached properties, and other cells are matched to this
        /// one by these values.
        /// </summary>
        public int Row => Grid.GetRow(this);

        public int Column => Grid.GetColumn(this);

        /// <summary>
        /// Found lazily by walking up to the first SpirometryResultsTable parent and then cached.
        /// The setter lets a caller supply the table directly.
        /// </summary>
        internal SpirometryResultsTable Table
        {
            get => _table ?? (_table = this.GetParentOfType<SpirometryResultsTable>());

            set => _table = value;
        }

        public TrialColumnViewModel ViewModel => DataContext as TrialColumnViewModel;

        private bool IsDisabled => ViewModel.Disabled;

        private bool IsSelected { get; set; }

        public BaseTableCell()
        {
            MouseEnter += OnCellMouseEnter;
            MouseLeave += OnCellMouseLeave;

            MouseLeftButtonDown += OnCellMouseButtonDown;
            MouseRightButtonDown += OnCellMouseButtonDown;

            Loaded += OnCellLoaded;
        }

        /// <summary>
        /// Every cell starts transparent and unselected once it is loaded.
        /// </summary>
        private void OnCellLoaded(object sender, RoutedEventArgs e)
        {
            Deselect();
        }

        internal virtual void OnCellMouseLeave(object sender, MouseEventArgs e)
        {

        }

        internal virtual void OnCellMouseEnter(object sender, MouseEventArgs e)
        {
            // Clears hover on all cells first, so only the current row stays highlighted.
            Table.AllCells.ForEach(c => c.HideMouseOver());
            Table.AllCells.Where(c => c.Row == Row).ForEach(c => c.ShowMouseOver());
        }

        internal virtual void OnCellMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Resets every cell and header before the new column is selected, so at most one
            // column looks selected.
            Table.AllCells.ForEach(c => c.Deselect());
            Table.Headers.ForEach(c => c.Deselect());

            // highlight current column
            Table.AllCells.Where(c => c.Column == Column).ForEach(c => c.Select());

            Table.Headers.Where(c => c.Column == Column).ForEach(c => c.Select());

            Background = SelectedCellBackground;

            // Reapplies the row hover, which the deselect pass had no effect on for this row. Null
            // arguments work because the handler never reads them.
            OnCellMouseEnter(null, null);

            Table.TrialAndColumnValues.ForEach(t => t.Value.IsSelected = false);
        }

        internal virtual void ChangeHighlighted(bool shouldHighlight)
        {

        }

        /// <summary>
        /// Selected cells keep the selection background while the pointer passes over them.
        /// </summary>
        internal virtual void ShowMouseOver()
        {
            if (!IsSelected)
            {
                Background = MouseOverBackground;
            }
        }

        internal virtual void HideMouseOver()
        {
            if (!IsSelected)
            {
                Background = Brushes.Transparent;
            }
        }

        internal virtual void Select()
        {
            Background = SelectedColumnBackground;
            IsSelected = true;
        }

        internal virtual void Deselect()
        {
            Background = Brushes.Transparent;
            IsSelected = false;
        }
    }
}
