/*
 * Adds an explicit selection setter to a selectable view model.
 */
namespace DrataRa.Interfaces.ViewModel
{
    public interface IListElementViewModel : ISelectableViewModel
    {
        void SetSelected(bool selected);
    }
}
