/*
 * Base for selectable rows in a list or grid, holding a selection flag, an Id and an IsLast flag
 * for styling the final row. Setting IsSelected notifies and then runs the DoOnSelectedSet hook,
 * while SetSelected changes the same flag without running the hook.
 */
namespace DrataRa.ViewModels
{
    using ValneviaUtilities.ViewModels;
    using Interfaces.ViewModel;

    /// <summary>
    /// Base viewModel for all element that belongs and should be listed in a list, or grid.
    /// </summary>
    public abstract class ListElementViewModel : BaseViewModel, IListElementViewModel
    {
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged(nameof(IsSelected));
                // The hook runs after the notification, so overrides see the new value already
                // applied.
                DoOnSelectedSet();
            }
        }

        public bool IsLast
        {
            get => _isLast;
            set { _isLast = value; NotifyPropertyChanged(nameof(IsLast)); }
        }

        public int Id { get; set; }

        private bool _isSelected;

        private bool _isLast = false;

        /// <summary>
        /// Empty by default; subclasses override it to react to selection set through IsSelected.
        /// </summary>
        protected virtual void DoOnSelectedSet()
        {
        }

        #region ISelectableViewModel implementation

        /// <summary>
        /// Writes the field directly, so DoOnSelectedSet is not called; use this where a selection
        /// change must not trigger the subclass reaction.
        /// </summary>
        public void SetSelected(bool shouldSelect)
        {
            _isSelected = shouldSelect;
            NotifyPropertyChanged(nameof(IsSelected));
        }

        /// <summary>
        /// Explicit interface implementation so callers that hold the interface can raise change
        /// notifications on this view model.
        /// </summary>
        void Interfaces.IBaseViewModel.NotifyPropertyChanged(string propertyName) => NotifyPropertyChanged(propertyName);

        #endregion ISelectableViewModel implementation
    }
}
