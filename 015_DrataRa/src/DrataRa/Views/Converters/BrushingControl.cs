namespace DrataRa.Views.Converters
{
    /// <summary>
    /// This enum represents choices for color when user click on certain taste
    /// <para>Test    Controls                               color        </para>
    /// <para>a) DataGrid     1. PerformanceCurveTestviewContent and all of the children   DarkBlue</para>
    /// <para>(a1)DataGrid     1. TapControl (PAIDO12/28kv/IEC)           Blue(also in PRcurve)</para>
    /// <para>(a2)DataGrid     1. TapControl (Turbine 72.5kv)             Gainsboro</para>
    /// <para>b) TurbinDatetest 1. SubControl and all of the children      DarkBlue</para>
    /// <para>c)  PRcurvetest   1. PerformanceCurve (Tap Control)          Blue (also on datagrid)</para>
    /// <para>d) TesterWin      1. testControl Test(left textbox)          DarkBlue (foreGround in testresult control)</para>
    /// </summary>
    public enum BrushingControl
    {
        /// <summary>
        /// Display nothing
        /// </summary>
        None,
        /// <summary>
        /// Red color for Testcontrol Test
        /// </summary>
        selectedTestlBackGround,
        /// <summary>
        /// White Foreground color for Testcontrol Test
        /// </summary>
        selectedTestForeGround,
        /// <summary>
        /// White color Foreground for Value(rightside) of Testcontrol Test
        /// </summary>
        selectedTestValueForeGround,
        /// <summary>
        /// Black color Foreground when mouse move on the enabled Test
        /// </summary>
        selectedTestBlackForeGround
    }
}
