/*
 * Code-behind that loads the item's XAML layout and lets a caller round only the top or only the
 * bottom corners of its outer border.
 */
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para DBImportItemUserControl.xaml
    /// </summary>
    public partial class DBImportItemUserControl : DesertUserControl
    {
        public DBImportItemUserControl()
        {
            InitializeComponent();
        }
        public void IsFirstItem()
        {
            // Replaces the whole radius with 8 on the top corners only, so calling IsLastItem
            // afterwards overrides this rather than combining.
            this.ExternalBorder.CornerRadius = new System.Windows.CornerRadius(8, 8, 0, 0);
        }
        public void IsLastItem()
        {
            this.ExternalBorder.CornerRadius = new System.Windows.CornerRadius(0, 0, 8, 8);
        }
    }
}
