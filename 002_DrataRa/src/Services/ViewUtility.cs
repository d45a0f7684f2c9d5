/*
 * Searches a WPF visual tree depth-first for the first element whose runtime type equals the given
 * type.
 */
using System.Windows;
using System.Windows.Media;

namespace DrataRa.Services
{
    /// <summary> Various views and visuals functionalities   </summary>
    internal static class ViewUtility
    {
        internal static Visual GetDescendantByType(Visual element, System.Type type)
        {
            if (element == null) return null;
            // The match is on the exact type, so subclasses are not found.
            if (element.GetType() == type) return element;
            Visual foundElement = null;
            // Applying the template first creates templated children so VisualTreeHelper can count
            // them.
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var visual = VisualTreeHelper.GetChild(element, i) as Visual;
                foundElement = GetDescendantByType(visual, type);
                if (foundElement != null) break;
            }

            return foundElement;
        }
    }
}
