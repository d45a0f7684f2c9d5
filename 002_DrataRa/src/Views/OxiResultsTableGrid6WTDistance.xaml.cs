/*
 * Exposes the text slots of a results table as WPF dependency properties, so markup and bindings
 * can fill each cell while the control holds no logic beyond loading its markup. Each static field
 * registers one property, and the matching instance property is a thin wrapper over GetValue and
 * SetValue, so the value is stored in the property system rather than in a field. Rows 0 and 1
 * carry one header and one parameter string. Row 2 has only a header, and row 3 has three column
 * headers. Rows 4 and 5 each have a header plus three column parameters, and a border thickness
 * completes the set.
 */
using System.Windows;

namespace DrataRa.Views
{
    /// <summary>
    /// OxiResultsTableGrid6WTDistance.xaml 的交互逻辑
    /// </summary>
    public partial class OxiResultsTableGrid6WTDistance : DesertUserControl
    {
        /// <summary>
        /// Loads the markup paired with this partial class. Elements named in that markup cannot be
        /// reached until this call has returned.
        /// </summary>
        public OxiResultsTableGrid6WTDistance()
        {
            InitializeComponent();
        }

        #region 静态字段

        /// <summary>
        /// Every string property here is registered with an empty-string default, so reading one
        /// that was never set yields "" rather than null. The nameof argument keeps the registered
        /// name equal to the wrapper's name, which is the name markup uses to find the property.
        /// </summary>
        public static readonly DependencyProperty Row0HeaderTextProperty =
            DependencyProperty.Register(nameof(Row0HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row1HeaderTextProperty =
            DependencyProperty.Register(nameof(Row1HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row2HeaderTextProperty =
            DependencyProperty.Register(nameof(Row2HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        /// <summary>
        /// Row 3 has one header property per column, where rows 0 to 2 have a single header each.
        /// Renaming one of these means renaming its field too, because markup looks the field up as
        /// the property name plus the Property suffix.
        /// </summary>
        public static readonly DependencyProperty Row3Column1HeaderTextProperty =
            DependencyProperty.Register(nameof(Row3Column1HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row3Column2HeaderTextProperty =
            DependencyProperty.Register(nameof(Row3Column2HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row3Column3HeaderTextProperty =
            DependencyProperty.Register(nameof(Row3Column3HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row4HeaderTextProperty =
            DependencyProperty.Register(nameof(Row4HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row5HeaderTextProperty =
            DependencyProperty.Register(nameof(Row5HeaderText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        /// <summary>
        /// Parameter text is registered for rows 0 and 1 as a single value and for rows 4 and 5 as
        /// three column values. Rows 2 and 3 have no parameter property in this control.
        /// </summary>
        public static readonly DependencyProperty Row0ParamTextProperty =
            DependencyProperty.Register(nameof(Row0ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row1ParamTextProperty =
            DependencyProperty.Register(nameof(Row1ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row4Column1ParamTextProperty =
            DependencyProperty.Register(nameof(Row4Column1ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row4Column2ParamTextProperty =
            DependencyProperty.Register(nameof(Row4Column2ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row4Column3ParamTextProperty =
            DependencyProperty.Register(nameof(Row4Column3ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row5Column1ParamTextProperty =
            DependencyProperty.Register(nameof(Row5Column1ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row5Column2ParamTextProperty =
            DependencyProperty.Register(nameof(Row5Column2ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));

        public static readonly DependencyProperty Row5Column3ParamTextProperty =
            DependencyProperty.Register(nameof(Row5Column3ParamText), typeof(string), typeof(OxiResultsTableGrid6WTDistance), new PropertyMetadata(""));


        /// <summary>
        /// Defaults to a uniform thickness of zero on all four sides, so no border width applies
        /// until a caller or binding sets one. Because Thickness is a value type, the default
        /// cannot be altered through any one instance.
        /// </summary>
        public static readonly DependencyProperty GridBorderThicknessProperty =
            DependencyProperty.Register(nameof(GridBorderThickness), typeof(Thickness), typeof(OxiResultsTableGrid6WTDistance),
                new PropertyMetadata(new Thickness(0)));

        #endregion

        #region 属性

        /// <summary>
        /// The wrappers only forward to GetValue and SetValue. Bindings and styles in markup write
        /// through the property system directly and skip these setters, so any validation or side
        /// effect added here would not run for them.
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
        public string Row3Column1HeaderText
        {
            get { return (string)GetValue(Row3Column1HeaderTextProperty); }
            set { SetValue(Row3Column1HeaderTextProperty, value); }
        }

        public string Row3Column2HeaderText
        {
            get { return (string)GetValue(Row3Column2HeaderTextProperty); }
            set { SetValue(Row3Column2HeaderTextProperty, value); }
        }

        public string Row3Column3HeaderText
        {
            get { return (string)GetValue(Row3Column3HeaderTextProperty); }
            set { SetValue(Row3Column3HeaderTextProperty, value); }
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


        /// <summary>
        /// Assigning null is allowed because the registered type is string, and the getter then
        /// returns null rather than the empty default. Calling ClearValue restores the empty
        /// default.
        /// </summary>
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

        /// <summary>
        /// The Column1 to Column3 suffixes map to the three cells of row 4, and the same pattern
        /// repeats for row 5 below. Adding a cell means adding both a registered field and a
        /// wrapper like these.
        /// </summary>
        public string Row4Column1ParamText
        {
            get { return (string)GetValue(Row4Column1ParamTextProperty); }
            set { SetValue(Row4Column1ParamTextProperty, value); }
        }
        public string Row4Column2ParamText
        {
            get { return (string)GetValue(Row4Column2ParamTextProperty); }
            set { SetValue(Row4Column2ParamTextProperty, value); }
        }
        public string Row4Column3ParamText
        {
            get { return (string)GetValue(Row4Column3ParamTextProperty); }
            set { SetValue(Row4Column3ParamTextProperty, value); }
        }
        public string Row5Column1ParamText
        {
            get { return (string)GetValue(Row5Column1ParamTextProperty); }
            set { SetValue(Row5Column1ParamTextProperty, value); }
        }
        public string Row5Column2ParamText
        {
            get { return (string)GetValue(Row5Column2ParamTextProperty); }
            set { SetValue(Row5Column2ParamTextProperty, value); }
        }
        public string Row5Column3ParamText
        {
            get { return (string)GetValue(Row5Column3ParamTextProperty); }
            set { SetValue(Row5Column3ParamTextProperty, value); }
        }

        /// <summary>
        /// The cast never meets null, because the property is registered as a value type with a
        /// zero default, so GetValue returns a boxed Thickness.
        /// </summary>
        public Thickness GridBorderThickness
        {
            get { return (Thickness)GetValue(GridBorderThicknessProperty); }
            set { SetValue(GridBorderThicknessProperty, value); }
        }


        #endregion
    }
}
