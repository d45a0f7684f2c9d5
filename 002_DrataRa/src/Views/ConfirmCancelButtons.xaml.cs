using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for ConfirmCancelButtons.xaml
    /// </summary>
    public partial class ConfirmCancelButtons : DesertUserControl
    {
        public ConfirmCancelButtons()
        {
            InitializeComponent();
        }

        #region RightButtonBorderColor DependencyProperty

        /// <summary>
        /// The dependency property used to change the Right button border color.
        /// </summary>
        public static readonly DependencyProperty RightButtonBorderColorProperty =
            DependencyProperty.Register(
                "RightButtonBorderColor",
                typeof(Brush),
                typeof(ConfirmCancelButtons),
                new PropertyMetadata(Brushes.Transparent));

        /// <summary>
        /// The Right button border color associated to this property.
        /// </summary>
        public Brush RightButtonBorderColor {
            get { return (Brush)GetValue(RightButtonBorderColorProperty); }
            set { SetValue(RightButtonBorderColorProperty, value); }
        }

        #endregion RightButtonBorderColor DependencyProperty

        #region RightButtonBorderThickness DependencyProperty

        /// <summary>
        /// The dependency property used to change the Right button border thickness.
        /// </summary>
        public static readonly DependencyProperty RightButtonBorderThicknessProperty =
            DependencyProperty.Register(
                "RightButtonBorderThickness",
                typeof(Thickness),
                typeof(ConfirmCancelButtons),
                new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// The Right button Border thickness associated to this property.
        /// </summary>
        public Thickness RightButtonBorderThickness {
            get { return (Thickness)GetValue(RightButtonBorderThicknessProperty); }
            set { SetValue(RightButtonBorderThicknessProperty, value); }
        }

        #endregion RightButtonBorderThickness DependencyProperty

        #region LeftButtonImageSource DependencyProperty

        /// <summary>
        /// The dependency property used to change the Left button image source.
        /// </summary>
        public static readonly DependencyProperty LeftButtonImageSourceProperty =
            DependencyProperty.Register(
                "LeftButtonImageSource",
                typeof(ImageSource),
                typeof(ConfirmCancelButtons),
                new PropertyMetadata(Application.Current.Resources["ConfirmVectorImage"] as ImageSource));

        /// <summary>
        /// The Left button image source associated to this property.
        /// </summary>
        public ImageSource LeftButtonImageSource {
            get { return (ImageSource)GetValue(LeftButtonImageSourceProperty); }
            set { SetValue(LeftButtonImageSourceProperty, value); }
        }

        #endregion LeftButtonImageSource DependencyProperty

        #region LeftButtonImageMouseOverSource DependencyProperty

        /// <summary>
        /// The dependency property used to change the Left button image mouse over source.
        /// </summary>
        public static readonly DependencyProperty LeftButtonImageMouseOverSourceProperty =
            DependencyProperty.Register("LeftButtonImageMouseOverSource", typeof(ImageSource), typeof(ConfirmCancelButtons),
            new PropertyMetadata(null));

        /// <summary>
        /// The Left button image mouse over source associated to this property.
        /// </summary>
        public ImageSource LeftButtonImageMouseOverSource {
            get { return (ImageSource)GetValue(LeftButtonImageMouseOverSourceProperty); }
            set { SetValue(LeftButtonImageMouseOverSourceProperty, value); }
        }

        #endregion LeftButtonImageMouseOverSource DependencyProperty

        #region LeftButtonText DependencyProperty

        /// <summary>
        /// The dependency property used to change the Left button text.
        /// </summary>
        public static readonly DependencyProperty LeftButtonTextProperty =
            DependencyProperty.Register(
                "LeftButtonText",
                typeof(string),
                typeof(ConfirmCancelButtons),
                new PropertyMetadata(Properties.AppResources.Confirmation));

        /// <summary>
        /// The Left button text associated to this property.
        /// </summary>
        public string LeftButtonText {
            get { return (string)GetValue(LeftButtonTextProperty); }
            set { SetValue(LeftButtonTextProperty, value); }
        }

        #endregion LeftButtonText DependencyProperty

        #region RightButtonText DependencyProperty

        /// <summary>
        /// The dependency property used to change the Right button text.
        /// </summary>
        public static readonly DependencyProperty RightButtonTextProperty =
            DependencyProperty.Register(
                "RightButtonText",
                typeof(string),
                typeof(ConfirmCancelButtons),
                new PropertyMetadata(Properties.AppResources.CancelCaps));

        /// <summary>
        /// The Right button text associated to this property.
        /// </summary>
        public string RightButtonText {
            get { return (string)GetValue(RightButtonTextProperty); }
            set { SetValue(RightButtonTextProperty, value); }
        }

        #endregion RightButtonText DependencyProperty

        #region LeftRoutedEventHadler Property

        /// <summary>
        /// The Property used to set an event to the left button.
        /// </summary>
        public static DependencyProperty LeftRoutedEventHadlerProperty =
            DependencyProperty.Register("LeftRoutedEventHadler", typeof(RoutedEventHandler), typeof(ConfirmCancelButtons),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The left routed event handler to be executed when clicking on button
        /// </summary>
        public RoutedEventHandler LeftRoutedEventHadler {

            get { return (RoutedEventHandler)GetValue(LeftRoutedEventHadlerProperty); }
            set { SetValue(LeftRoutedEventHadlerProperty, value); }
        }

        #endregion LeftRoutedEventHadler Property

        #region RightRoutedEventHadler Property

        /// <summary>
        /// The Property used to set an event to the right button.
        /// </summary>
        public static DependencyProperty RightRoutedEventHadlerProperty =
            DependencyProperty.Register("RightRoutedEventHadler", typeof(RoutedEventHandler), typeof(ConfirmCancelButtons),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The right routed event handler to be executed when clicking on button
        /// </summary>
        public RoutedEventHandler RightRoutedEventHadler {

            get { return (RoutedEventHandler)GetValue(RightRoutedEventHadlerProperty); }
            set { SetValue(RightRoutedEventHadlerProperty, value); }
        }

        #endregion RightRoutedEventHadler Property

        #region LeftButtonMouseUp Property

        /// <summary>
        /// The Property used to set an action to the left button.
        /// </summary>
        public static readonly DependencyProperty LeftButtonMouseUpProperty =
            DependencyProperty.Register("LeftButtonMouseUp", typeof(System.Action), typeof(ConfirmCancelButtons),
                new PropertyMetadata(null));

        /// <summary>
        /// The action to be executed when clicking on the left button
        /// </summary>
        public System.Action LeftButtonMouseUp {

            get { return (System.Action)GetValue(LeftButtonMouseUpProperty); }
            set { SetValue(LeftButtonMouseUpProperty, value); }
        }

        #endregion LeftButtonMouseUp Property

        #region RightButtonMouseUp Property

        /// <summary>
        /// The Property used to set an action to the right button.
        /// </summary>
        public static readonly DependencyProperty RightButtonMouseUpProperty =
            DependencyProperty.Register("RightButtonMouseUp", typeof(System.Action), typeof(ConfirmCancelButtons),
                new PropertyMetadata(null));

        /// <summary>
        /// The action to be executed when clicking on the right button
        /// </summary>
        public System.Action RightButtonMouseUp {

            get { return (System.Action)GetValue(RightButtonMouseUpProperty); }
            set { SetValue(RightButtonMouseUpProperty, value); }
        }

        #endregion RightButtonMouseUp Property

        private void OnLeftClick(object sender, MouseButtonEventArgs e) {
            LeftButtonMouseUp?.Invoke();
            LeftRoutedEventHadler?.Invoke(sender, e);
        }

        private void OnRightClick(object sender, MouseButtonEventArgs e) {
            RightButtonMouseUp?.Invoke();
            RightRoutedEventHadler?.Invoke(sender, e);
        }
    }
}
