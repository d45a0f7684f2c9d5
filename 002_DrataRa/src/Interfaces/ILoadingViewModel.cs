/*
 * Loading view model contract with an IsLoading flag.
 */
using System.ComponentModel;

namespace DrataRa.Interfaces;

public interface ILoadingViewModel : IBaseViewModel, INotifyPropertyChanged
{
    bool IsLoading { get; set; }
}
