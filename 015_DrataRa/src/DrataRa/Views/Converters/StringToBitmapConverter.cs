/*
 * Both converters pass the bound string as a name to the utilities resource lookup. One asks for a
 * WPF ImageSource and the other for a System.Drawing Bitmap.
 */
using System;
using System.Drawing;

namespace DrataRa.Views.Converters;

public class StringToImageSourceConverter : BaseConverter
{
    public override object Convert(object value, object parameter)
    {
        return ValneviaUtilities.ResourcesUtility.GetByName<System.Windows.Media.ImageSource>((string)value);
    }
}

public class StringToBitmapConverter : BaseConverter
{
    public override object Convert(object value, object parameter)
    {
        return ValneviaUtilities.ResourcesUtility.GetByName<Bitmap>((string)value);
    }
}
