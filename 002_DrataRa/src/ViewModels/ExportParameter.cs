/*
 * Wraps one ParameterCode as a selectable export option, holding selection and enabled flags that
 * are set through ChangeProperty and a display text taken from the code.
 */
using BradeRio;

namespace DrataRa.ViewModels;

public class ExportParameter:DesertViewModel
{
    public ParameterCode Code { get; set; }

    private bool isSelected;
    public bool IsSelected
    {
        get
        {
            return isSelected;
        }

        set
        {
            ChangeProperty(ref isSelected, value);
        }
    }

    private bool isEnabled=true;
    public bool IsEnabled
    {
        get{return isEnabled;}
        set{ChangeProperty(ref isEnabled, value);}
    }

    public string CodeText { get { return Code.ToCustomString(); } }

    /// <summary>
    /// Each read builds a new command whose action flips IsSelected, so a bound toggle sets and
    /// clears the selection on alternate runs.
    /// </summary>
    public SimpleCommand ChangeSelectionCommand
    {
        get
        {
            return new SimpleCommand(()=> { IsSelected = !IsSelected; });
        }
    }
}
