/*
 * Question control that loads its XAML and binds to a new view model built from the given product
 * code.
 */
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for UninstalValneviaSpiro1xQuestionUserControl.xaml
    /// </summary>
    public partial class UninstalValneviaSpiro1xQuestionUserControl : DesertUserControl
    {
        public UninstalValneviaSpiro1xQuestionUserControl(string productCode)
        {
            InitializeComponent();
            DataContext = new UninstalValneviaSpiro1xQuestionViewModel(productCode);
        }
    }
}
