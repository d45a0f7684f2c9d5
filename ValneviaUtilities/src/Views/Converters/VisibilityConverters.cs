// Converters of a value to the visibility of a view element: each gives Visible when its name's condition holds.
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ValneviaUtilities.Views.Converters;

/// <summary>Base of the converters here: Visible when the condition holds, else the hidden state of the subclass.</summary>
public abstract class ConditionToVisibilityConverter : IValueConverter
{
    protected virtual Visibility NotVisible => Visibility.Collapsed;

    protected abstract bool IsVisible(object value);

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => IsVisible(value) ? Visibility.Visible : NotVisible;

    public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>false: Visible; true: Collapsed.</summary>
public class BooleanToInvertedVisibilityConverter : ConditionToVisibilityConverter
{
    protected override bool IsVisible(object value) => value is not true;

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is Visibility visibility && visibility != Visibility.Visible;
}

/// <summary>true: Visible; false: Hidden (keeps its room in the layout).</summary>
public class BooleanToHiddenVisibilityConverter : ConditionToVisibilityConverter
{
    protected override Visibility NotVisible => Visibility.Hidden;

    protected override bool IsVisible(object value) => value is true;

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => value is Visibility.Visible;
}

public class NullToVisibilityConverter : ConditionToVisibilityConverter
{
    protected override bool IsVisible(object value) => value == null;
}

public class NotNullToVisibilityConverter : ConditionToVisibilityConverter
{
    protected override bool IsVisible(object value) => value != null;
}

public class StringEmptyOrNullToVisibilityConverter : ConditionToVisibilityConverter
{
    protected override bool IsVisible(object value) => string.IsNullOrEmpty(value?.ToString());
}

public class StringNotEmptyNorNullToVisibilityConverter : ConditionToVisibilityConverter
{
    protected override bool IsVisible(object value) => !string.IsNullOrEmpty(value?.ToString());
}
