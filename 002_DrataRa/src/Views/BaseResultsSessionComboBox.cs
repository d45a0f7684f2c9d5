using System.Windows.Controls;
using System.Windows.Input;

namespace DrataRa.Views;

public class BaseResultsSessionComboBox : ComboBox
{
    public BaseResultsSessionComboBox()
    {
        PreviewMouseWheel += ResultsComboBox_MouseWheel;
    }

    /// <summary>
    /// Prevent changing selection when scrolling while down drop list is not open
    /// </summary>
    private void ResultsComboBox_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        ComboBox comboBox = sender as ComboBox;

        // If the dropdown is not open handle the mouse event yourself
        if (comboBox is not null && !comboBox.IsDropDownOpen)
        {
            e.Handled = true;
        }
    }
}
