// The converters that DrataRa.Views.Converters.Converters hands out as shared instances.
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BradeRio;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Views.Converters;

/// <summary>True when the value is less than the number given as parameter.</summary>
public class IsLessThanConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value != null && parameter != null && ConvertToInvariantDouble(value) < ConvertToInvariantDouble(parameter);
}

/// <summary>True when the value is greater than the number given as parameter.</summary>
public class IsGreaterThanConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value != null && parameter != null && ConvertToInvariantDouble(value) > ConvertToInvariantDouble(parameter);
}

/// <summary>true: the height given as parameter (auto without one); false: 0.</summary>
public class BoolToHeightConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value is true ? (parameter == null ? double.NaN : ConvertToInvariantDouble(parameter)) : 0d;
}

/// <summary>true: a row taking the rest of the grid (or the star factor given as parameter); false: a collapsed row.</summary>
public class BoolToGridRowHeightConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value is true ? new GridLength(parameter == null ? 1 : ConvertToInvariantDouble(parameter), GridUnitType.Star) : new GridLength(0);
}

/// <summary>Notes shown on one line: line breaks become spaces.</summary>
public class NotesConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value?.ToString().Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Trim();
}

/// <summary>A flag to the left option of a DoubleButton (true = left) and back.</summary>
public class BoolToDoubleButtonValueConverter : BaseConverter
{
    public override object Convert(object value, object parameter) => value is bool b ? b : (bool?)null;
    public override object ConvertBack(object value, object parameter) => value is true;
}

/// <summary>true: Visible; otherwise Collapsed.</summary>
public class BoolToVisibilityConverter : BaseConverter
{
    public override object Convert(object value, object parameter) => value is true ? Visibility.Visible : Visibility.Collapsed;
    public override object ConvertBack(object value, object parameter) => value is Visibility.Visible;
}

/// <summary>An image file read whole into memory, so that the file stays free; null when there is no such file.</summary>
public class PathToCachedImageConverter : BaseConverter
{
    public override object Convert(object value, object parameter)
    {
        if (value is not string path || !File.Exists(path)) return null;
        var image = new BitmapImage();
        image.BeginInit();
        image.CacheOption = BitmapCacheOption.OnLoad;
        image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
        image.UriSource = new Uri(path);
        image.EndInit();
        return image;
    }
}

/// <summary>true: the primary brush; otherwise the text brush of unselected items.</summary>
public class BoolToForegroundColorConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value is true ? ResourcesUtility.PrimaryBrush : ResourcesUtility.FifthSystemBrush;
}

/// <summary>An empty or missing text: Collapsed; otherwise Visible.</summary>
public class EmptyStringToVisibilityConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        string.IsNullOrEmpty(value?.ToString()) ? Visibility.Collapsed : Visibility.Visible;
}

/// <summary>Average, minimum and maximum written out as the DecimalToTextType given as parameter says.</summary>
public class DecimalsToText : BaseConverter
{
    public override object Convert(object value, object parameter)
    {
        Decimals.TryParse(value, parameter, out Decimals decimals);
        return decimals.ToString();
    }
}

/// <summary>True when a date is set.</summary>
public class DatesToBoolConverter : BaseConverter
{
    public override object Convert(object value, object parameter) => value is DateTime;
}

/// <summary>true: the hand cursor; otherwise the arrow.</summary>
public class BoolToCursorConverter : BaseConverter
{
    public override object Convert(object value, object parameter) => value is true ? Cursors.Hand : Cursors.Arrow;
}

/// <summary>true: the primary brush as background of the selected item; otherwise transparent.</summary>
public class BoolToBackgroundSelectedColorConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value is true ? ResourcesUtility.PrimaryBrush : ResourcesUtility.TransparentBrush;
}

/// <summary>The negation of a flag, both ways.</summary>
public class BooleanToInverseBoolConverter : BaseConverter
{
    public override object Convert(object value, object parameter) => value is not true;
    public override object ConvertBack(object value, object parameter) => value is not true;
}

/// <summary>The negation of a flag, both ways.</summary>
public class BooleanToInvertedBoolean : BooleanToInverseBoolConverter
{
}

/// <summary>true: white text on the selected item; otherwise the primary brush.</summary>
public class BoolToSelectForegroundColorConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value is true ? Brushes.White : ResourcesUtility.PrimaryBrush;
}

/// <summary>The text in capitals.</summary>
public class StringToUpperConverter : BaseConverter
{
    public override object Convert(object value, object parameter) => value?.ToString().ToUpper(CultureInfo.CurrentCulture);
}

/// <summary>A percentage (0-100) of the length given as parameter.</summary>
public class PercentageToDoubleConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value == null ? 0d : ConvertToInvariantDouble(value) * (parameter == null ? 1 : ConvertToInvariantDouble(parameter)) / 100d;
}

/// <summary>The brush of a patient's gender.</summary>
public class GenderToBrushColorConvert : BaseConverter
{
    public override object Convert(object value, object parameter) => value switch
    {
        GenderCode.Male => ResourcesUtility.FirstBlueBrush,
        GenderCode.Female => ResourcesUtility.FirstPinkBrush,
        _ => ResourcesUtility.FirstGrayBrush
    };
}

/// <summary>A radio button checked when the value equals the number given as parameter; checking it sets that number.</summary>
public class RadioBoolToToIntConverter : BaseConverter
{
    public override object Convert(object value, object parameter) =>
        value != null && parameter != null && System.Convert.ToInt32(value, CultureInfo.InvariantCulture) == System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);

    public override object ConvertBack(object value, object parameter) =>
        value is true ? System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture) : Binding.DoNothing;
}

/// <summary>The offset that centres a tooltip of the given width under the pointer.</summary>
public class CenterTooltipConverter : BaseConverter
{
    public override object Convert(object value, object parameter) => value == null ? 0d : -ConvertToInvariantDouble(value) / 2d;
}
