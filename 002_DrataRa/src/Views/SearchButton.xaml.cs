/*
 * Code-behind for a search field that exposes only its appearance settings, the border corner
 * radius and the placeholder text, as bindable dependency properties.
 */
using System.Windows;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SearchButton.xaml
    /// </summary>
    public partial class SearchButton : DesertUserControl
    {

        public SearchButton()
        {
            InitializeComponent();
        }

        // BORDER CORNER RADIUS 
        public static readonly DependencyProperty BorderCornerRadiusProperty =
            DependencyProperty.Register("BorderCornerRadius", typeof(CornerRadius), typeof(SearchButton), new PropertyMetadata(new CornerRadius(10)));

        /// <summary>
        /// Defaults to a uniform radius of 10 on all four corners; a host can pass a CornerRadius
        /// with a different value for each corner.
        /// </summary>
        public CornerRadius BorderCornerRadius
        {
            get { return (CornerRadius)GetValue(BorderCornerRadiusProperty); }
            set { SetValue(BorderCornerRadiusProperty, value); }
        }

        // PLACEHOLDER TEXT
        public static readonly DependencyProperty PlaceholderTextProperty =
            DependencyProperty.Register("PlaceholderText", typeof(string), typeof(SearchButton), new PropertyMetadata(""));

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

    }
}
