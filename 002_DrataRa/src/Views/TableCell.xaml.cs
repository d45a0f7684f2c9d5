using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for TableCell.xaml
    /// </summary>
    public partial class TableCell : BaseTrialTableCell
    {
        public TableCell()
        {
            InitializeComponent();
        }

        internal override void Deselect()
        {
            base.Deselect();
            if (Table.TrialAndColumnValues.TryGetValue(Column, out var columnValue) && columnValue.Disabled)
            {
                ParameterText.Opacity = 0.3;
            }
        }

        internal override void ChangeHighlighted(bool highLight)
        {
            base.ChangeHighlighted(highLight);
            if (highLight)
            {
                ParameterText.FontWeight = FontWeights.ExtraBold;
                ParameterText.Foreground = ResourcesUtility.PrimaryBrush;
            }
            else
            {
                ParameterText.FontWeight = FontWeights.Normal;
                ParameterText.Foreground = ResourcesUtility.FifthSystemBrush;
            }
        }
    }
}
