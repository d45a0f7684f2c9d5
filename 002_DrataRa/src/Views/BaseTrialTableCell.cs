/*
 * Table cell tied to a trial by TrialId and TrialType. A click selects the column through the base
 * logic and, when the id is positive, reports the trial click to the chart notification center. A
 * cell whose id is zero or less loses its context menu when it loads.
 */
using BradeRio;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace DrataRa.Views
{
    public class BaseTrialTableCell : BaseTableCell
    {
        public int TrialId { get; set; }

        public TrialTypeCode TrialType { get; set; }

        public BaseTrialTableCell()
        {
            Loaded += (a, b) =>
            {
                if (TrialId <= 0)
                {
                    ContextMenu = null;
                }
            };
        }

        /// <summary>
        /// Both arguments default to null, so this can also be called with no arguments.
        /// </summary>
        internal override void OnCellMouseButtonDown(object sender = null, MouseButtonEventArgs e = null)
        {
            SelectTrial(true);
        }
        
        /// <summary>
        /// When notifyChartCenter is false, the column is selected without raising a trial click on
        /// the charts.
        /// </summary>
        internal void SelectTrial(bool notifyChartCenter)
        {
            base.OnCellMouseButtonDown(null, null);

            Table.Headers.SingleOrDefault(h => h.Column == Column && h.Visibility == Visibility.Visible);

            if (TrialId > 0 && notifyChartCenter)
            {
                RenraLio.ChartNotificationCenter.TrialClick(TrialId);
            }
        }
    }
}
