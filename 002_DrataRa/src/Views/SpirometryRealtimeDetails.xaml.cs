/*
 * A WPF user control that holds an exam name in a string dependency property, so XAML can bind or
 * style it.
 */
using System.Windows;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para SpirometryRealtimeDetails.xaml
    /// </summary>
    public partial class SpirometryRealtimeDetails : DesertUserControl
    {
        /// <summary>
        /// Defaults to an empty string rather than null until a value is set.
        /// </summary>
        public static readonly DependencyProperty ExamNameProperty =
            DependencyProperty.Register("ExamName", typeof(string), typeof(SpirometryRealtimeDetails), new PropertyMetadata(""));

        /// <summary>
        /// WPF bindings call SetValue/GetValue directly, skipping this wrapper.
        /// </summary>
        public string ExamName
        {
            set => SetValue(ExamNameProperty, value);
            get => (string)GetValue(ExamNameProperty);
        }


        public SpirometryRealtimeDetails()
        {
            InitializeComponent();
        }
    }
}
