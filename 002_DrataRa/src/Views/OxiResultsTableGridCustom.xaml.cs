/*
 * Exposes a six-row results table as WPF dependency properties: one header string and one
 * parameter string for each of rows 0 to 5, a brush for the row 3 header, and a border thickness.
 * Each static field registers one property, and each instance property wraps GetValue and SetValue
 * on it, so markup and bindings drive the display while the control only loads its markup. The
 * brush default is built in a static field that must be initialised before its registration reads
 * it.
 */
using System.Windows;
using System.Windows.Media;

namespace DrataRa.Views
{
    /// <summary>
    /// OxiResultsTableGridCustom.xaml 的交互逻辑
    /// </summary>
    public partial class OxiResultsTableGridCustom : DesertUserControl
    {
        /// <summary>
        /// Static initialisers run in textual order, so this field is assigned before
        /// Row3HeaderColorProperty is registered below. Moving it after that registration would
        /// leave the default null. CloneCurrentValue gives a separate, modifiable copy, so the
        /// default is not the same instance as ResourcesUtility.BlackBrush.
        /// </summary>
        private static readonly Brush defaultRow3HeaderBrush = ResourcesUtility.BlackBrush.CloneCurrentValue();

        /// <summary>
        /// Loads the paired markup before anything else in the instance is used.
        /// </summary>
        public OxiResultsTableGridCustom()
        {
            InitializeComponent();
        }

        #region 静态字段

        public static readonly DependencyProperty Row0HeaderTextProperty =
            DependencyProperty.Register(nameof(Row0HeaderText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        public static readonly DependencyProperty Row1HeaderTextProperty =
            DependencyProperty.Register(nameof(Row1HeaderText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        public static readonly DependencyProperty Row2HeaderTextProperty =
            DependencyProperty.Register(nameof(Row2HeaderText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        public static readonly DependencyProperty Row3HeaderTextProperty =
            DependencyProperty.Register(nameof(Row3HeaderText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));
        /// <summary>
        /// Unlike the other properties, this one is typed Brush and defaults to the cloned brush
        /// above. That single object is the default shared by every instance that never sets its
        /// own brush.
        /// </summary>
        public static readonly DependencyProperty Row3HeaderColorProperty =
            DependencyProperty.Register(
                nameof(Row3HeaderColor),
                typeof(Brush),
                typeof(OxiResultsTableGridCustom),
                new PropertyMetadata(defaultRow3HeaderBrush));

        public static readonly DependencyProperty Row4HeaderTextProperty =
            DependencyProperty.Register(nameof(Row4HeaderText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        public static readonly DependencyProperty Row5HeaderTextProperty =
            DependencyProperty.Register(nameof(Row5HeaderText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        /// <summary>
        /// Each row from 0 to 5 has exactly one header and one parameter string here, each
        /// defaulting to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty Row0ParamTextProperty =
            DependencyProperty.Register(nameof(Row0ParamText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        public static readonly DependencyProperty Row1ParamTextProperty =
            DependencyProperty.Register(nameof(Row1ParamText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));
        public static readonly DependencyProperty Row2ParamTextProperty =
            DependencyProperty.Register(nameof(Row2ParamText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        public static readonly DependencyProperty Row3ParamTextProperty =
            DependencyProperty.Register(nameof(Row3ParamText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        public static readonly DependencyProperty Row4ParamTextProperty =
            DependencyProperty.Register(nameof(Row4ParamText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        public static readonly DependencyProperty Row5ParamTextProperty =
            DependencyProperty.Register(nameof(Row5ParamText), typeof(string), typeof(OxiResultsTableGridCustom), new PropertyMetadata(""));

        /// <summary>
        /// Zero on all four sides by default, so no border width applies until a value is set.
        /// </summary>
        public static readonly DependencyProperty GridBorderThicknessProperty =
            DependencyProperty.Register(nameof(GridBorderThickness), typeof(Thickness), typeof(OxiResultsTableGridCustom),
                new PropertyMetadata(new Thickness(0)));

        #endregion

        #region 属性

        /// <summary>
        /// Setters here are skipped when markup bindings or styles assign a value, since those go
        /// straight through the property system. Keep these wrappers free of extra work.
        /// </summary>
        public string Row0HeaderText
        {
            get { return (string)GetValue(Row0HeaderTextProperty); }
            set { SetValue(Row0HeaderTextProperty, value); }
        }

        public string Row1HeaderText
        {
            get { return (string)GetValue(Row1HeaderTextProperty); }
            set { SetValue(Row1HeaderTextProperty, value); }
        }

        public string Row2HeaderText
        {
            get { return (string)GetValue(Row2HeaderTextProperty); }
            set { SetValue(Row2HeaderTextProperty, value); }
        }
        public string Row3HeaderText
        {
            get { return (string)GetValue(Row3HeaderTextProperty); }
            set { SetValue(Row3HeaderTextProperty, value); }
        }
        /// <summary>
        /// Returns the brush last set on this instance, or the shared default. Assigning a new
        /// Brush replaces the value for this instance only and leaves the default and other
        /// instances unchanged.
        /// </summary>
        public Brush Row3HeaderColor
        {
            get { return (Brush)GetValue(Row3HeaderColorProperty); }
            set { SetValue(Row3HeaderColorProperty, value); }
        }

        public string Row4HeaderText
        {
            get { return (string)GetValue(Row4HeaderTextProperty); }
            set { SetValue(Row4HeaderTextProperty, value); }
        }

        public string Row5HeaderText
        {
            get { return (string)GetValue(Row5HeaderTextProperty); }
            set { SetValue(Row5HeaderTextProperty, value); }
        }


        public string Row0ParamText
        {
            get { return (string)GetValue(Row0ParamTextProperty); }
            set { SetValue(Row0ParamTextProperty, value); }
        }

        public string Row1ParamText
        {
            get { return (string)GetValue(Row1ParamTextProperty); }
            set { SetValue(Row1ParamTextProperty, value); }
        }
        public string Row2ParamText
        {
            get { return (string)GetValue(Row2ParamTextProperty); }
            set { SetValue(Row2ParamTextProperty, value); }
        }

        public string Row3ParamText
        {
            get { return (string)GetValue(Row3ParamTextProperty); }
            set { SetValue(Row3ParamTextProperty, value); }
        }

        public string Row4ParamText
        {
            get { return (string)GetValue(Row4ParamTextProperty); }
            set { SetValue(Row4ParamTextProperty, value); }
        }
        public string Row5ParamText
        {
            get { return (string)GetValue(Row5ParamTextProperty); }
            set { SetValue(Row5ParamTextProperty, value); }
        }
        /// <summary>
        /// The cast cannot meet null because the property is a Thickness value type. An instance
        /// that never sets it reads back the zero default.
        /// </summary>
        public Thickness GridBorderThickness
        {
            get { return (Thickness)GetValue(GridBorderThicknessProperty); }
            set { SetValue(GridBorderThicknessProperty, value); }
        }


        #endregion
    }
}
