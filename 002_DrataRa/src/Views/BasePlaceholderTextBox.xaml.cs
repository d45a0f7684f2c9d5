/*
 * Extends the WPF TextBox with three dependency properties (placeholder text, a flag for showing a
 * button, and a style for the placeholder) that templates and bindings can read; the class itself
 * only stores these values.
 */
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    public class BasePlaceholderTextBox : TextBox
    {
        // Register the dependency property for Placeholder
        public static DependencyProperty PlaceholderDependencyProperty =
            DependencyProperty.Register("Placeholder", typeof(string), typeof(BasePlaceholderTextBox), new PropertyMetadata(""));

        // Register the dependency property for showing the button
        public static DependencyProperty ShouldShowButtonProperty =
            DependencyProperty.Register("ShouldShowButton", typeof(bool), typeof(BasePlaceholderTextBox), new PropertyMetadata(false));

        // Register the dependency property for Placeholder visual editing
        public static DependencyProperty PlaceholderStyleProperty =
            DependencyProperty.Register(nameof(PlaceholderStyle), typeof(Style), typeof(BasePlaceholderTextBox), new PropertyMetadata(Application.Current.TryFindResource(typeof(TextBlock)) as Style));


        public string Placeholder
        {
            // XAML loading and bindings call GetValue/SetValue directly and skip these wrappers,
            // so any logic added here would not run for values set from markup.
            get { return (string)GetValue(PlaceholderDependencyProperty); }
            set { SetValue(PlaceholderDependencyProperty, value); }
        }

        public bool ShouldShowButton
        {
            get { return (bool)GetValue(ShouldShowButtonProperty); }
            set { SetValue(ShouldShowButtonProperty, value); }
        }

        /// <summary>
        /// The default style is looked up once, when the static fields initialize, from the
        /// application's implicit TextBlock style; if none is found, the default is null.
        /// </summary>
        public Style PlaceholderStyle
        {
            get { return (Style)GetValue(PlaceholderStyleProperty); }
            set { SetValue(PlaceholderStyleProperty, value); }
        }
    }
}
