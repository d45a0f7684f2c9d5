/*
 * Code-behind for the Spinner user control, which only loads its XAML content on construction.
 */
using System.Windows.Controls;


namespace SylaFen.Views.Elements;

public partial class Spinner : UserControl {
    public Spinner () {
        InitializeComponent();
    }

}
