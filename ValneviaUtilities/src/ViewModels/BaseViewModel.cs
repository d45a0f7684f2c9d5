// Base of the view models: raises PropertyChanged for the properties its subclasses set. Touches no WPF type.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValneviaUtilities.ViewModels;

public abstract class BaseViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Stores the value in the field and notifies the property, unless the field already holds an equal value.</summary>
    /// <returns>True when the value changed.</returns>
    protected bool ChangeProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
            return false;

        field = value;
        NotifyPropertyChanged(propertyName);
        return true;
    }
}
