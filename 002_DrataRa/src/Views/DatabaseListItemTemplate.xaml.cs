/*
 * Code-behind for a database list item template that only loads its XAML layout; any further
 * behaviour comes from the markup or DesertUserControl.
 */
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para DatabaseListItemTemplate.xaml
    /// </summary>
    public partial class DatabaseListItemTemplate : DesertUserControl
    {
        public DatabaseListItemTemplate()
        {
            InitializeComponent();
        }
    }
}
