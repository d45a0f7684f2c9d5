/*
 * Exposes the text slots of a route-style results table as WPF dependency properties that markup
 * and bindings fill, with no behaviour beyond loading its markup. Each static field registers one
 * property, and each instance property wraps GetValue and SetValue on it. Headers are registered
 * for rows 0, 2, 3 and 4 but not for row 1. Row 0 carries two parameter strings, row 1 three, rows
 * 2 and 3 two column values each, and row 4 one column value, plus a border thickness.
 */
using System.Windows;

namespace DrataRa.Views
{
    /// <summary>
    /// OxiResultsTableGrid6WTDistanceRoutes.xaml 的交互逻辑
    /// </summary>
    public partial class OxiResultsTableGrid6WTDistanceRoutes : DesertUserControl
    {
        /// <summary>
        /// Loads the paired markup. Elements named in it are not available until this call has
        /// returned.
        /// </summary>
        public OxiResultsTableGrid6WTDistanceRoutes()
        {
            InitializeComponent();
        }

        #region 静态字段

        public static readonly DependencyProperty Row0HeaderTextProperty =
            DependencyProperty.Register(nameof(Row0HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        /// <summary>
        /// The header properties skip row 1, so in this control row 1 has parameter text but no
        /// header of its own.
        /// </summary>
        public static readonly DependencyProperty Row2HeaderTextProperty =
            DependencyProperty.Register(nameof(Row2HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row3HeaderTextProperty =
            DependencyProperty.Register(nameof(Row3HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row4HeaderTextProperty =
            DependencyProperty.Register(nameof(Row4HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row0ParamTextProperty =
            DependencyProperty.Register(nameof(Row0ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        /// <summary>
        /// This is a second parameter slot for row 0, beside Row0ParamText. The plain name and the
        /// numbered names differ only by suffix, so keep each field paired with the wrapper of the
        /// same name.
        /// </summary>
        public static readonly DependencyProperty Row0Param1TextProperty =
            DependencyProperty.Register(nameof(Row0Param1Text), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row1ParamTextProperty =
            DependencyProperty.Register(nameof(Row1ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row1Param1TextProperty =
            DependencyProperty.Register(nameof(Row1Param1Text), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        /// <summary>
        /// Row 1 has three parameter slots: Row1ParamText, Row1Param1Text and this one. Like every
        /// string property here, it reads as an empty string until set.
        /// </summary>
        public static readonly DependencyProperty Row1Param2TextProperty =
            DependencyProperty.Register(nameof(Row1Param2Text), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));


        /// <summary>
        /// From row 2 on, the extra values use ColumnN suffixes instead of ParamN. Rows 2 and 3
        /// have Column1 and Column2, while row 4 has Column1 only.
        /// </summary>
        public static readonly DependencyProperty Row2Column1ParamTextProperty =
            DependencyProperty.Register(nameof(Row2Column1ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row2Column2ParamTextProperty =
            DependencyProperty.Register(nameof(Row2Column2ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row3Column1ParamTextProperty =
            DependencyProperty.Register(nameof(Row3Column1ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row3Column2ParamTextProperty =
            DependencyProperty.Register(nameof(Row3Column2ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        public static readonly DependencyProperty Row4Column1ParamTextProperty =
            DependencyProperty.Register(nameof(Row4Column1ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistanceRoutes), new PropertyMetadata(""));

        /// <summary>
        /// Starts as a zero thickness on every side, so no border width applies until one is set.
        /// </summary>
        public static readonly DependencyProperty GridBorderThicknessProperty =
            DependencyProperty.Register(nameof(GridBorderThickness), typeof(Thickness), typeof(OxiResultsTableGrid6WTDistanceRoutes),
                new PropertyMetadata(new Thickness(0)));


        #endregion

        #region 属性

        /// <summary>
        /// These wrappers hold no logic because bindings and styles write through SetValue on the
        /// registered property and bypass the setters. Anything added here would only run for
        /// direct code assignments.
        /// </summary>
        public string Row0HeaderText
        {
            get { return (string)GetValue(Row0HeaderTextProperty); }
            set { SetValue(Row0HeaderTextProperty, value); }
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

        public string Row4HeaderText
        {
            get { return (string)GetValue(Row4HeaderTextProperty); }
            set { SetValue(Row4HeaderTextProperty, value); }
        }

        public string Row0ParamText
        {
            get { return (string)GetValue(Row0ParamTextProperty); }
            set { SetValue(Row0ParamTextProperty, value); }
        }

        public string Row0Param1Text
        {
            get { return (string)GetValue(Row0Param1TextProperty); }
            set { SetValue(Row0Param1TextProperty, value); }
        }

        public string Row1ParamText
        {
            get { return (string)GetValue(Row1ParamTextProperty); }
            set { SetValue(Row1ParamTextProperty, value); }
        }

        public string Row1Param1Text
        {
            get { return (string)GetValue(Row1Param1TextProperty); }
            set { SetValue(Row1Param1TextProperty, value); }
        }

        public string Row1Param2Text
        {
            get { return (string)GetValue(Row1Param2TextProperty); }
            set { SetValue(Row1Param2TextProperty, value); }
        }

        public string Row2Column1ParamText
        {
            get { return (string)GetValue(Row2Column1ParamTextProperty); }
            set { SetValue(Row2Column1ParamTextProperty, value); }
        }

        public string Row2Column2ParamText
        {
            get { return (string)GetValue(Row2Column2ParamTextProperty); }
            set { SetValue(Row2Column2ParamTextProperty, value); }
        }

        public string Row3Column1ParamText
        {
            get { return (string)GetValue(Row3Column1ParamTextProperty); }
            set { SetValue(Row3Column1ParamTextProperty, value); }
        }

        public string Row3Column2ParamText
        {
            get { return (string)GetValue(Row3Column2ParamTextProperty); }
            set { SetValue(Row3Column2ParamTextProperty, value); }
        }

        /// <summary>
        /// Row 4 exposes a single column value, unlike rows 2 and 3. A second row 4 cell would need
        /// its own registration and wrapper.
        /// </summary>
        public string Row4Column1ParamText
        {
            get { return (string)GetValue(Row4Column1ParamTextProperty); }
            set { SetValue(Row4Column1ParamTextProperty, value); }
        }

        /// <summary>
        /// GetValue returns a boxed Thickness here, never null, because the property type is a
        /// value type with a zero default.
        /// </summary>
        public Thickness GridBorderThickness
        {
            get { return (Thickness)GetValue(GridBorderThicknessProperty); }
            set { SetValue(GridBorderThicknessProperty, value); }
        }


        #endregion
    }
}
