/*
 * Code-behind for the Spinner user control, which only loads its XAML content on construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup.Localizer;
using System.Windows.Media.Animation;


namespace SylaFen.Views.Elements;

public partial class Spinner : UserControl {
    public Spinner () {
        InitializeComponent();
    }

}
