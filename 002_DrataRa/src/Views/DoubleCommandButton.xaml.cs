/*
 * Code-behind for a control that holds two side-by-side actions. Each side has its own text,
 * enabled flag, command and command parameter, and both sides share a font size and a button size.
 * Every setting is a dependency property, so pages can bind or style it. Clicks go through
 * OnLeftClick and OnRightClick, which call whatever plain Action and RoutedEventHandler the host
 * has assigned for that side; either hook may be left null.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for DoubleCommandButton.xaml
    /// </summary>
    public partial class DoubleCommandButton : DesertUserControl
    {
        #region CONSTRUCTOR

        public DoubleCommandButton()
        {
            // InitializeComponent loads the markup and must run before any named element of the
            // control is used.
            InitializeComponent();
        }

        #endregion

        #region DEPENDENCY PROPERTY

        /// <summary>
        /// Holds a parameterless callback for the left side; it defaults to null, so a left click
        /// invokes nothing through it until a host assigns one.
        /// </summary>
        public static readonly DependencyProperty LeftButtonMouseUpProperty =
            DependencyProperty.Register("LeftButtonMouseUp", typeof(Action), typeof(DoubleCommandButton), new PropertyMetadata(null));

        public Action LeftButtonMouseUp
        {
            get { return (Action)GetValue(LeftButtonMouseUpProperty); }
            set { SetValue(LeftButtonMouseUpProperty, value); }
        }

        public static readonly DependencyProperty RightButtonMouseUpProperty =
            DependencyProperty.Register("RightButtonMouseUp", typeof(Action), typeof(DoubleCommandButton), new PropertyMetadata(null));

        public Action RightButtonMouseUp
        {
            get { return (Action)GetValue(RightButtonMouseUpProperty); }
            set { SetValue(RightButtonMouseUpProperty, value); }
        }

        /// <summary>
        /// Second left-side hook, which receives the original sender and event arguments for hosts
        /// that need to inspect the mouse event; bindings must use the registered name exactly as
        /// it is spelled.
        /// </summary>
        public static DependencyProperty LeftRoutedEventHadlerProperty =
            DependencyProperty.Register("LeftRoutedEventHadler", typeof(RoutedEventHandler), typeof(DoubleCommandButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public RoutedEventHandler LeftRoutedEventHadler
        {
            get { return (RoutedEventHandler)GetValue(LeftRoutedEventHadlerProperty); }
            set { SetValue(LeftRoutedEventHadlerProperty, value); }
        }

        public static DependencyProperty RightRoutedEventHadlerProperty =
            DependencyProperty.Register("RightRoutedEventHadler", typeof(RoutedEventHandler), typeof(DoubleCommandButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));

        public RoutedEventHandler RightRoutedEventHadler
        {
            get { return (RoutedEventHandler)GetValue(RightRoutedEventHadlerProperty); }
            set { SetValue(RightRoutedEventHadlerProperty, value); }
        }

        /// <summary>
        /// Runs both left hooks in a fixed order: the Action first, then the routed handler. The
        /// null-conditional calls let either or both be unset, and if the Action throws, the routed
        /// handler is not reached. MouseButtonEventArgs derives from RoutedEventArgs, so e can be
        /// passed straight to the RoutedEventHandler.
        /// </summary>
        private void OnLeftClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LeftButtonMouseUp?.Invoke();
            LeftRoutedEventHadler?.Invoke(sender, e);
        }

        /// <summary>
        /// Mirror of OnLeftClick for the right side, with the same order and the same outcome when
        /// a hook is null or throws.
        /// </summary>
        private void OnRightClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            RightButtonMouseUp?.Invoke();
            RightRoutedEventHadler?.Invoke(sender, e);
        }

        // BUTTON CONTENT
        public static readonly DependencyProperty LeftButtonTextProperty =
            DependencyProperty.Register("LeftButtonText", typeof(string), typeof(DoubleCommandButton), new PropertyMetadata(""));

        public string LeftButtonText
        {
            get { return (string)GetValue(LeftButtonTextProperty); }
            set { SetValue(LeftButtonTextProperty, value); }
        }

        public static readonly DependencyProperty RightButtonTextProperty =
            DependencyProperty.Register("RightButtonText", typeof(string), typeof(DoubleCommandButton), new PropertyMetadata(""));

        public string RightButtonText
        {
            get { return (string)GetValue(RightButtonTextProperty); }
            set { SetValue(RightButtonTextProperty, value); }
        }

        // BINDING COMMAND
        public static readonly DependencyProperty LeftButtonCommandProperty =
            DependencyProperty.Register("LeftButtonCommand", typeof(ICommand), typeof(DoubleCommandButton), new PropertyMetadata(null));

        /// <summary>
        /// Command for the left side, stored with its own parameter property. Both default to null
        /// and are read and written only through GetValue/SetValue, so they can be data-bound from
        /// a view model.
        /// </summary>
        public ICommand LeftButtonCommand
        {
            get { return (ICommand)GetValue(LeftButtonCommandProperty); }
            set { SetValue(LeftButtonCommandProperty, value); }
        }

        public static readonly DependencyProperty LeftButtonCommandParameterProperty =
            DependencyProperty.Register("LeftButtonCommandParameter", typeof(object), typeof(DoubleCommandButton), new PropertyMetadata(null));

        public object LeftButtonCommandParameter
        {
            get { return GetValue(LeftButtonCommandParameterProperty); }
            set { SetValue(LeftButtonCommandParameterProperty, value); }
        }

        public static readonly DependencyProperty RightButtonCommandProperty =
            DependencyProperty.Register("RightButtonCommand", typeof(ICommand), typeof(DoubleCommandButton), new PropertyMetadata(null));

        public ICommand RightButtonCommand
        {
            get { return (ICommand)GetValue(RightButtonCommandProperty); }
            set { SetValue(RightButtonCommandProperty, value); }
        }

        public static readonly DependencyProperty RightButtonCommandParameterProperty =
            DependencyProperty.Register("RightButtonCommandParameter", typeof(object), typeof(DoubleCommandButton), new PropertyMetadata(null));

        public object RightButtonCommandParameter
        {
            get { return GetValue(RightButtonCommandParameterProperty); }
            set { SetValue(RightButtonCommandParameterProperty, value); }
        }

        // BUTTONS FONT SIZE
        public static readonly DependencyProperty ButtonFontSizeProperty =
            DependencyProperty.Register("ButtonFontSize", typeof(int), typeof(DoubleCommandButton), new PropertyMetadata(20));

        /// <summary>
        /// Shared font size for both labels, stored as an int with a default of 20, so a fractional
        /// size cannot be held.
        /// </summary>
        public int ButtonFontSize
        {
            get { return (int)GetValue(ButtonFontSizeProperty); }
            set { SetValue(ButtonFontSizeProperty, value); }
        }

        // IS ENABLED PROPERTY
        public static readonly DependencyProperty LeftButtonIsEnabledProperty =
            DependencyProperty.Register("LeftButtonIsEnabled", typeof(bool), typeof(DoubleCommandButton), new PropertyMetadata(true));

        /// <summary>
        /// The enabled flags are independent per side and both default to true, so each side starts
        /// usable unless a host turns it off.
        /// </summary>
        public bool LeftButtonIsEnabled
        {
            get { return (bool)GetValue(LeftButtonIsEnabledProperty); }
            set { SetValue(LeftButtonIsEnabledProperty, value); }
        }

        public static readonly DependencyProperty RightButtonIsEnabledProperty =
            DependencyProperty.Register("RightButtonIsEnabled", typeof(bool), typeof(DoubleCommandButton), new PropertyMetadata(true));

        public bool RightButtonIsEnabled
        {
            get { return (bool)GetValue(RightButtonIsEnabledProperty); }
            set { SetValue(RightButtonIsEnabledProperty, value); }
        }

        //BUTTON SIZE HEIGHT
        public static readonly DependencyProperty ButtonHeightSizeProperty =
            DependencyProperty.Register("ButtonHeightSize", typeof(int), typeof(DoubleCommandButton), new PropertyMetadata(48));

        /// <summary>
        /// Height and the width below default to 48 and 169 per button; like ButtonFontSize they
        /// are ints rather than the double that WPF layout uses, so only whole units can be set.
        /// </summary>
        public int ButtonHeightSize
        {
            get { return (int)GetValue(ButtonHeightSizeProperty); }
            set { SetValue(ButtonHeightSizeProperty, value); }
        }

        //BUTTON SIZE WIDTH
        public static readonly DependencyProperty ButtonWidthSizeProperty =
            DependencyProperty.Register("ButtonWidthSize", typeof(int), typeof(DoubleCommandButton), new PropertyMetadata(169));

        public int ButtonWidthSize
        {
            get { return (int)GetValue(ButtonWidthSizeProperty); }
            set { SetValue(ButtonWidthSizeProperty, value); }
        }

        #endregion
    }
}
