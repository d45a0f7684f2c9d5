/*
 * Adds a loading flag and an id to the shared view-model base, and exposes the base's
 * property-change raising through the IBaseViewModel interface.
 */
using DrataRa.Enums;
using DrataRa.Interfaces;

namespace DrataRa.ViewModels
{
    public abstract class BaseLoadingViewModel : DesertViewModel, ILoadingViewModel
    {

        #region CONSTRUCTORS

        protected BaseLoadingViewModel()
        {
        }

        protected BaseLoadingViewModel(params DesertEvent[] subscribedEvents) : base(subscribedEvents)
        {

        }

        #endregion

        #region PROPERTIES

        public int Id { get; set; }

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                // The hook runs before the notification, and both run on every assignment, even
                // when the value is unchanged.
                _isLoading = value;
                OnLoadingChanged();
                NotifyPropertyChanged(nameof(IsLoading));
            }
        }

        protected virtual void OnLoadingChanged() { }

        #endregion

        #region METHODS

        void IBaseViewModel.NotifyPropertyChanged(string propertyName) => NotifyPropertyChanged(propertyName);        

        #endregion
    }
}
