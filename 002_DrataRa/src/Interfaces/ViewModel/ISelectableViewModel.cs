/*
 * Describes a view model with selected and last-item flags that raises property-change
 * notifications.
 */
using System.ComponentModel;

namespace DrataRa.Interfaces.ViewModel
{
    public interface ISelectableViewModel : IBaseViewModel, INotifyPropertyChanged
    {
        bool IsSelected { get; set; }
        bool IsLast { get; set; }
    }
}
