// Reads the resources of the running WPF application by key.
using System.Windows;
using System.Windows.Media;
using ValneviaUtilities.Visual;

namespace ValneviaUtilities;

public static class ResourcesUtility
{
    /// <summary>The resource under the key, or defaultValue when there is none or it is of another type.</summary>
    public static T GetByName<T>(string name, T defaultValue = default)
        => Application.Current?.TryFindResource(name) is T value ? value : defaultValue;

    /// <summary>The colour under the key, also read from a SolidColorBrush.</summary>
    public static Color GetColor(string name)
        => Application.Current?.TryFindResource(name) switch
        {
            Color color => color,
            SolidColorBrush brush => brush.Color,
            _ => throw new KeyNotFoundException($"No colour resource '{name}'.")
        };

    public static ColorWrapper GetColorWrapper(string name) => new(GetColor(name));
}
