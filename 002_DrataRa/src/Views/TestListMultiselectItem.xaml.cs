/*
 * Code-behind for a multiselect list item that only loads its XAML.
 */
using DrataRa.ViewModels;

namespace DrataRa.Views;

public partial class TestListMultiselectItem : DesertUserControl
{
    public TestListMultiselectItem()
    {
        InitializeComponent();
    }
}
