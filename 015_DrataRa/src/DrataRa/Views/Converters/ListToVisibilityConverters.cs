/*
 * Turns an item count supplied by the base class into a Visibility: the first converter shows the
 * element at zero items, the second at one or more.
 */
using System.Windows;

namespace DrataRa.Views.Converters;

public class EmptyListToVisibilityConverter : BaseListCountConverter
{
    public override object ConvertList(int count, object parameter)
    {
        return count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }
}

public class FilledListToVisibilityConverter : BaseListCountConverter
{
    public override object ConvertList(int count, object parameter)
    {
        return count == 0 ? Visibility.Collapsed : Visibility.Visible;
    }
}
