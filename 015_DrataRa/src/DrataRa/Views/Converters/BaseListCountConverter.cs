using System.Collections;
using System.Windows.Data;

namespace DrataRa.Views.Converters;

/// <summary>
///     Generic implementation of IValueConverter used for evaluating a list's count to various inputs.  <br />
///     Also safe when the source is not an IEnumerable, it will simply convert to null.
/// </summary>
public abstract class BaseListCountConverter : BaseConverter
{
    public abstract object ConvertList(int count, object parameter);

    public override object Convert(object value, object parameter)
    {
        if (value is ICollection collection) return ConvertList(collection.Count, parameter);
        if (value is CollectionView cView) return ConvertList(cView.Count, parameter);

        return null;
    }
}
