/*
 * List row that shows a PrintOption and reports selection changes to its PrintCustomizerViewModel
 * parent.
 */
using BradeRio;

namespace DrataRa.ViewModels;

public class PrintOptionListElementViewModel : ElementsManagementListElementViewModel
{
    public PrintOption PrintOption { get; set; }

    /// <summary>
    /// The text always comes from PrintOption, and assignments are ignored; PrintOption must be set
    /// before the description is read.
    /// </summary>
    public override string Description { get => PrintOption.ToCustomString(); set { } }

    /// <summary>
    /// Any change of selection marks the parent as no longer using default settings;
    /// ParentViewModel must be assigned first.
    /// </summary>
    protected void DoOnSelectedSet(bool? oldValue, bool? newValue)
    {
        ParentViewModel.UsingDefaultSettings = false;
    }
    public PrintCustomizerViewModel ParentViewModel { get; set; }
}
