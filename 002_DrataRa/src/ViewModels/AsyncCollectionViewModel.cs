/*
 * Keeps a lazily filled, observable list of selectable items plus one selected item for binding.
 * The first read of Items creates an empty collection and starts FillList, which awaits the
 * subclass's GetListTask and then swaps in a new collection through the Items setter, so bindings
 * see an empty list first and the loaded one after. Selection is tracked both in the selected
 * field and in each item's IsSelected flag. The add and remove helpers raise the count and
 * emptiness notifications after each change.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using DrataRa.Interfaces.ViewModel;
using SymeTro.Utility;

namespace DrataRa.ViewModels
{
    public abstract class AsyncCollectionViewModel<T> : BaseLoadingViewModel where T : class, ISelectableViewModel
    {
        protected ObservableCollection<T> _items;
        private T _selectedItem;

        public ObservableCollection<T> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new ObservableCollection<T>();
                    // FillList is not awaited here: it sets IsLoading and returns at its first
                    // await, so this getter returns the empty collection while loading continues.
                    FillList();
                }

                return _items;
            }
            set
            {
                _items = value;
                NotifyPropertyChanged(nameof(Items));
                NotifyPropertyChanged(nameof(CollectionCount));
                NotifyPropertyChanged(nameof(SelectedItem));
                NotifyPropertyChanged(nameof(HasItems));
            }
        }

        public T SelectedItem
        {
            get
            {
                // The initial selection is asked for only once a collection exists and only while
                // nothing is selected; a null result means it is asked again on the next read.
                if (_selectedItem is null && _items != null)
                {
                    _selectedItem = GetInitialSelectedItem();
                }

                return _selectedItem;
            }
            set
            {
                Items.ForEach(i => i.IsSelected = false);
                // Called before the field changes, so an override still sees the previous item as
                // oldItem.
                OnSelectedItemChanged(_selectedItem, value);

                _selectedItem = value;

                if (value != null)
                {
                    value.IsSelected = true;
                }

                NotifyPropertyChanged(nameof(SelectedItem));
            }
        }

        public int CollectionCount => _items != null ? _items.Count : 0;

        public bool HasItems
        {
            get
            {
                if (_items == null) return false;
                else return _items.Count > 0;
            }
        }

        protected async virtual Task FillList()
        {
            IsLoading = true;

            List<T> items = await GetListTask();
            Items = new ObservableCollection<T>(items);

            if (Items.Count > 0)
            {
                // Last() is reached only after the count check, so an empty load flags nothing.
                Items.Last().IsLast = true;
            }

            IsLoading = false;
        }
        protected abstract Task<List<T>> GetListTask();

        protected virtual T GetInitialSelectedItem()
        {
            return null;
        }

        protected virtual void AddItem(T item, bool selectAddedItem = false)
        {
            Items.Add(item); 
            
            if(selectAddedItem)
            {
                SelectedItem = item;
            }

            NotifyChanges();
        } 

        protected virtual void AddItems(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Items.Add(item);
            }

            NotifyChanges();
        }
        
        protected virtual void RemoveItem(T item)
        {
            if (item != null)
            {
                Items.Remove(item);
                NotifyChanges();
            }
        }

        protected virtual void RemoveItem(int itemId)
        {
            // SingleOrDefault gives null when no item has the id, which RemoveItem(T) ignores, and
            // throws if two items share it.
            T item = Items.SingleOrDefault(i => i.Id == itemId);
            RemoveItem(item);
        }

        protected virtual void RemoveAllItems()
        {
            Items.Clear();
            NotifyChanges();
        }

        protected virtual void OnSelectedItemChanged(T oldItem, T newItem)
        {

        }

        protected virtual void NotifyChanges()
        {
            NotifyPropertyChanged(nameof(Items));
            NotifyPropertyChanged(nameof(HasItems));
            NotifyPropertyChanged(nameof(CollectionCount));
        }
    }
}
