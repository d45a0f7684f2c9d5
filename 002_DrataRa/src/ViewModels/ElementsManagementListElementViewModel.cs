/*
 * Bindable row for a checkable list: it holds the check state, a display description, the model
 * the row stands for and a command for toggling.
 */
using BradeRio;

namespace DrataRa.ViewModels;

public class ElementsManagementListElementViewModel : DesertViewModel
{
    private bool _isChecked;
    private string _description;
    public bool IsChecked
    {
        get => _isChecked;
        set => ChangeProperty(ref _isChecked, value);
    }

    /// <summary>
    /// Virtual so that subclasses can derive the text from their own data instead of storing it.
    /// </summary>
    public virtual string Description { get => _description; set => ChangeProperty(ref _description, value); }
    public BaseModel Model { get; set; }

    public RelayCommand CheckCommand { get; set; }
}
