// Walks up the visual tree of WPF elements.
using System.Windows;
using System.Windows.Media;

namespace ValneviaUtilities.Visual;

public static class VisualTreeUtility
{
    /// <summary>The nearest ancestor of type T, or null.</summary>
    public static T GetParentOfType<T>(this DependencyObject element) where T : DependencyObject
        => GetParentOfTypeByName<T>(element, null);

    /// <summary>The nearest ancestor of type T with the given name (any name when null), or null.</summary>
    public static T GetParentOfTypeByName<T>(DependencyObject element, string name) where T : DependencyObject
    {
        var parent = GetParent(element);
        while (parent != null)
        {
            if (parent is T match && (name == null || (parent as FrameworkElement)?.Name == name))
                return match;
            parent = GetParent(parent);
        }
        return null;
    }

    private static DependencyObject GetParent(DependencyObject element)
        => element is System.Windows.Media.Visual or System.Windows.Media.Media3D.Visual3D
            ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element)
            : LogicalTreeHelper.GetParent(element);
}
