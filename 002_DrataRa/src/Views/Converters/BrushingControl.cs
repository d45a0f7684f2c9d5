/*
 * Names the brush targets for selected-test styling. Each Description attribute repeats its member
 * name, so the description gives the same text as ToString. None is the zero value.
 */
using System.ComponentModel;

namespace DrataRa.Views.Converters
{
    public enum BrushingControl
    {
        [Description("None")]
        None,

        [Description("selectedTestlBackGround")]
        selectedTestlBackGround,

        [Description("selectedTestForeGround")]
        selectedTestForeGround,

        [Description("selectedTestValueForeGround")]
        selectedTestValueForeGround,

        [Description("selectedTestBlackForeGround")]
        selectedTestBlackForeGround
    }
}
