/*
 * A two-part toggle in which clicking one of two bordered areas selects the left or right option,
 * with the nullable LeftOptionSelected value driving the display. SelectOption reads the clicked
 * Border's Tag, ignores a click on the side already selected, and writes LeftOptionSelected. The
 * property's change callback then swaps a fixed set of static brushes between the two sides and
 * raises OnSelectionChanged. Setting LeftOptionSelected from code goes through the same callback.
 * The brush and text values are held in dependency properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for DoubleButton.xaml
    /// </summary>
    public partial class DoubleButton : DesertUserControl
    {
        public DoubleButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Occurs when selection changed.
        /// <para>arg1: isLeftSelected</para>
        /// <para>arg2: doChangeSelectionOnChange</para>
        /// </summary>
        public event Action<bool, bool> OnSelectionChanged;
        #region Option tags

        /// <summary>
        /// Compared with the Tag of the clicked Border in SelectOption. Any Tag other than the left
        /// one selects the right option, because the new value is computed as an equality test
        /// against the left tag alone.
        /// </summary>
        private static readonly string leftOptionTag = "left";
        private static readonly string rightOptionTag = "right";

        #endregion Option tags

        #region Private members

        /// <summary>
        /// The selected side gets white text on the primary brush, and the unselected side gets the
        /// third system brush text on a transparent background. These statics must stay above the
        /// dependency property fields, since static initializers run in textual order and the
        /// registrations below read them as default values.
        /// </summary>
        private static readonly Brush defaultLeftTextForegroundBrush = Brushes.White;
        /// <summary>
        /// CloneCurrentValue takes a copy once, when the type is first used. All instances share
        /// it, and later changes to the source resource brush do not reach it.
        /// </summary>
        private static readonly Brush defaultRightTextForegroundBrush = ResourcesUtility.ThirdSystemBrush.CloneCurrentValue();
        private static readonly Brush defaultLeftBackgroundBrush = ResourcesUtility.PrimaryBrush.CloneCurrentValue();
        private static readonly Brush defaultRightBackgroundBrush = Brushes.Transparent;

        #endregion Private members

        #region LeftOptionSelected DependencyProperty

        /// <summary>
        /// The dependency property used to change the LeftOptionSelected.
        /// </summary>
        public static readonly DependencyProperty LeftOptionSelectedProperty =
            DependencyProperty.Register(
                "LeftOptionSelected",
                typeof(bool?),
                typeof(DoubleButton),
                new PropertyMetadata(new PropertyChangedCallback(OnSelectedChange)));

        /// <summary>
        /// The LeftOptionSelected associated to this property.
        /// </summary>
        public bool? LeftOptionSelected {
            // Null until something sets it. The registered brush defaults match the left-selected
            // look, so a control whose value is still null shows the left side highlighted.
            get { return (bool?)GetValue(LeftOptionSelectedProperty); }
            set { SetValue(LeftOptionSelectedProperty, value); }
        }

        /// <summary>
        /// On left option selected changed.
        /// </summary>
        private static void OnSelectedChange(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            // The callback is registered only on DoubleButton, so the cast succeeds for property
            // changes made through this control.
            DoubleButton doubleButton = d as DoubleButton;

            if (doubleButton != null) {
                object leftOptionSelected = e.NewValue;

                // A change to null fails this test. The brushes keep their current values and no
                // event is raised.
                if (leftOptionSelected is bool) {
                    bool isLeftOptionSelected = (bool)leftOptionSelected;

                    // The true and false branches mirror each other by swapping the same four
                    // brushes. For example, a change to false gives the left side third system
                    // text on transparent, and the right side white text on the primary brush.
                    if (isLeftOptionSelected) {
                        doubleButton.LeftButtonTextForeground = defaultLeftTextForegroundBrush;
                        doubleButton.RightButtonTextForeground = defaultRightTextForegroundBrush;

                        doubleButton.LeftBackgroundBrush = defaultLeftBackgroundBrush;
                        doubleButton.RightBackgroundBrush = defaultRightBackgroundBrush;
                    }
                    else {
                        doubleButton.LeftButtonTextForeground = defaultRightTextForegroundBrush;
                        doubleButton.RightButtonTextForeground = defaultLeftTextForegroundBrush;

                        doubleButton.LeftBackgroundBrush = defaultRightBackgroundBrush;
                        doubleButton.RightBackgroundBrush = defaultLeftBackgroundBrush;
                    }

                    // The second argument is always true on this path. WPF calls the change
                    // callback only when the value actually differs, so setting the same bool
                    // twice raises this event once.
                    doubleButton.OnSelectionChanged?.Invoke(isLeftOptionSelected, true);
                }
            }
        }

        #endregion LeftOptionSelected DependencyProperty

        #region LeftButtonTextForeground DependencyProperty

        /// <summary>
        /// The dependency property used to change the LeftButtonTextForeground.
        /// </summary>
        public static readonly DependencyProperty LeftButtonTextForegroundProperty =
            DependencyProperty.Register(
                "LeftButtonTextForeground",
                typeof(Brush),
                typeof(DoubleButton),
                new PropertyMetadata(defaultLeftTextForegroundBrush));

        /// <summary>
        /// The LeftButtonTextForeground associated to this property.
        /// </summary>
        public Brush LeftButtonTextForeground {
            get { return (Brush)GetValue(LeftButtonTextForegroundProperty); }
            set { SetValue(LeftButtonTextForegroundProperty, value); }
        }

        #endregion LeftButtonTextForeground DependencyProperty

        #region RightButtonTextForeground DependencyProperty

        /// <summary>
        /// The dependency property used to change the RightButtonTextForeground.
        /// </summary>
        public static readonly DependencyProperty RightButtonTextForegroundProperty =
            DependencyProperty.Register(
                "RightButtonTextForeground",
                typeof(Brush),
                typeof(DoubleButton),
                new PropertyMetadata(defaultRightTextForegroundBrush));

        /// <summary>
        /// The RightButtonTextForeground associated to this property.
        /// </summary>
        public Brush RightButtonTextForeground {
            get { return (Brush)GetValue(RightButtonTextForegroundProperty); }
            set { SetValue(RightButtonTextForegroundProperty, value); }
        }

        #endregion RightButtonTextForeground DependencyProperty

        #region LeftBackgroundBrush DependencyProperty

        /// <summary>
        /// The dependency property used to change the LeftBackgroundBrush.
        /// </summary>
        public static readonly DependencyProperty LeftBackgroundBrushProperty =
            DependencyProperty.Register(
                "LeftBackgroundBrush",
                typeof(Brush),
                typeof(DoubleButton),
                new PropertyMetadata(defaultLeftBackgroundBrush));

        /// <summary>
        /// The LeftBackgroundBrush associated to this property.
        /// </summary>
        public Brush LeftBackgroundBrush {
            get { return (Brush)GetValue(LeftBackgroundBrushProperty); }
            set { SetValue(LeftBackgroundBrushProperty, value); }
        }

        #endregion LeftBackgroundBrush DependencyProperty

        #region RightBackgroundBrush DependencyProperty

        /// <summary>
        /// The dependency property used to change the RightBackgroundBrush.
        /// </summary>
        public static readonly DependencyProperty RightBackgroundBrushProperty =
            DependencyProperty.Register(
                "RightBackgroundBrush",
                typeof(Brush),
                typeof(DoubleButton),
                new PropertyMetadata(defaultRightBackgroundBrush));

        /// <summary>
        /// The RightBackgroundBrush associated to this property.
        /// </summary>
        public Brush RightBackgroundBrush {
            get { return (Brush)GetValue(RightBackgroundBrushProperty); }
            set { SetValue(RightBackgroundBrushProperty, value); }
        }

        #endregion RightBackgroundBrush DependencyProperty

        #region LeftText DependencyProperty

        /// <summary>
        /// The dependency property used to change the left button text.
        /// </summary>
        public static readonly DependencyProperty LeftTextProperty =
            DependencyProperty.Register(
                "LeftText",
                typeof(string),
                typeof(DoubleButton),
                new PropertyMetadata(""));

        /// <summary>
        /// The left button text associated to this property.
        /// </summary>
        public string LeftText {
            get { return (string)GetValue(LeftTextProperty); }
            set { SetValue(LeftTextProperty, value); }
        }

        #endregion LeftText DependencyProperty

        #region RightText DependencyProperty

        /// <summary>
        /// The dependency property used to change the right button text.
        /// </summary>
        public static readonly DependencyProperty RightTextProperty =
            DependencyProperty.Register(
                "RightText",
                typeof(string),
                typeof(DoubleButton),
                new PropertyMetadata(""));

        /// <summary>
        /// The right button text associated to this property.
        /// </summary>
        public string RightText {
            get { return (string)GetValue(RightTextProperty); }
            set { SetValue(RightTextProperty, value); }
        }

        #endregion RightText DependencyProperty

        /// <summary>
        /// Each Border wired to this handler needs a string Tag, because the sender is cast to
        /// Border and Equals is called on its Tag.
        /// </summary>
        private void SelectOption(object sender, MouseButtonEventArgs e) {
            string senderTag = (string)((Border)sender).Tag;

            // A click on the side that is already selected returns without writing the property.
            // When the value is null, neither test matches, so the first click always goes
            // through.
            if (senderTag.Equals(leftOptionTag) && this.LeftOptionSelected == true ||
                senderTag.Equals(rightOptionTag) && this.LeftOptionSelected == false)
            {
                return;
            }

            // Trace: the value is null and the Border tagged "right" is clicked. The value becomes
            // false, the callback moves the highlight to the right side, and subscribers receive
            // (false, true).
            this.LeftOptionSelected = senderTag.Equals(leftOptionTag);
        }
    }
}
