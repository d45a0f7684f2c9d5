/*
 * Shows a label and its value side by side; the label can be hidden, and the value doubles as its
 * tooltip.
 */
namespace DrataRa.Views;
/// <summary>
/// Nested label with the label text on the left side of the value
/// </summary>
public partial class LeftNestedLabelUserControl : BaseDesertNestedLabelUserControl
{
    public LeftNestedLabelUserControl()
    {
        InitializeComponent();
    }
}
