/*
 * Combo box whose behaviour comes entirely from BaseResultsSessionComboBox; the constructor only
 * loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for NewOximetryResultCombobox.xaml
    /// </summary>
    public partial class NewOximetryResultCombobox : BaseResultsSessionComboBox
    {
        public NewOximetryResultCombobox()
        {
            InitializeComponent();
        }
    }
}
