/*
 * View model contract adding an Id and name-based change notification.
 */
using System.ComponentModel;

namespace DrataRa.Interfaces;

public interface IBaseViewModel : INotifyPropertyChanged
{
    int Id { get; set; }

    void NotifyPropertyChanged(string propertyName);
}
