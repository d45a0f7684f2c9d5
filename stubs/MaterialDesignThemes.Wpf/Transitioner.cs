// Compile-only stand-in for MaterialDesignThemes' Transitioner: a selector of slides that shows only the selected one
// (no transition animation).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf.Transitions")]

namespace MaterialDesignThemes.Wpf.Transitions
{
    public class Transitioner : Selector
    {
        public Transitioner()
        {
            var panel = new FrameworkElementFactory(typeof(Grid));
            ItemsPanel = new ItemsPanelTemplate(panel);
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is TransitionerSlide;

        protected override DependencyObject GetContainerForItemOverride() => new TransitionerSlide();

        /// <summary>
        /// Changing the selection only shows the chosen slide and collapses the rest at once;
        /// MaterialDesign's Transitioner animates the change with its transition effects.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            for (int i = 0; i < Items.Count; i++)
                if (ItemContainerGenerator.ContainerFromIndex(i) is UIElement slide)
                    slide.Visibility = i == SelectedIndex ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is UIElement slide)
                slide.Visibility = ItemContainerGenerator.IndexFromContainer(element) == SelectedIndex ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public class TransitionerSlide : ContentControl
    {
    }
}
