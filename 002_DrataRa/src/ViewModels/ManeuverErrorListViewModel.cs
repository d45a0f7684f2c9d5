/*
 * Backs a popup that lists the maneuver errors of one trial. Errors and TrialTime must be assigned
 * before the view reads Items or ErrorsInfo, because both are built from them. Selecting an item
 * refreshes ErrorText. The detail command swaps in a detail view model whose back command only
 * hides it again, and the confirm command closes the popup.
 */
using System.Collections.Generic;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.ViewModels;

public class ManeuverErrorListViewModel : DesertViewModel
{
    protected System.Collections.ObjectModel.ObservableCollection<ManeuverErrorListItemViewModel> _items;

    private ManeuverErrorDetailViewModel errorDetailViewModel;
    private bool isErrorDetailViewVisible;

    public virtual System.Collections.ObjectModel.ObservableCollection<ManeuverErrorListItemViewModel> Items
    {
        get
        {
            // The collection is built from Errors once on first read and then reused, so Errors
            // must already be set and later changes to it are not picked up.
            if (_items == null)
                _items = new System.Collections.ObjectModel.ObservableCollection<ManeuverErrorListItemViewModel>(GetItems());
            return _items;
        }
        set => ChangeProperty(ref _items, value);
    }

    public ManeuverErrorDetailViewModel ErrorDetailViewModel
    {
        get => errorDetailViewModel;
        set => ChangeProperty(ref errorDetailViewModel, value);
    }

    public bool IsErrorDetailViewVisible
    {
        get => isErrorDetailViewVisible;
        set => ChangeProperty(ref isErrorDetailViewVisible, value);
    }

    /// <summary>
    /// The first format argument is the error count as text and the second is TrialTime; with three
    /// errors the first argument is "3".
    /// </summary>
    public string ErrorsInfo => string.Format(TutorResources.ManeuverErrorTitle, Errors.Count.ToString(), TrialTime);

    private ManeuverErrorListItemViewModel _selectedItem;

    public ManeuverErrorListItemViewModel SelectedItem
    {
        get => _selectedItem;
        set
        {
            ChangeProperty(ref _selectedItem, value);
            // ErrorText is computed from SelectedItem and has no setter of its own, so its change
            // notification is raised here by hand.
            NotifyPropertyChanged("ErrorText");
        }
    }

    internal List<FvcManeuverError> Errors { get; set; }

    internal string TrialTime { get; set; }

    /// <summary>
    /// Null when nothing is selected.
    /// </summary>
    public string ErrorText => SelectedItem?.Error.GetNotesOnPerformedTest();

    public SimpleCommand ConfirmCommand => new SimpleCommand(() =>
    {
        PopupUtility.ClosePopup(false);
    });

    /// <summary>
    /// Does nothing without a selection. Otherwise a fresh detail view model is built on each run
    /// for the selected error and then shown.
    /// </summary>
    public SimpleCommand ErrorDetailCommand => new SimpleCommand(() =>
    {
        if (SelectedItem == null)
            return;
        ErrorDetailViewModel = new ManeuverErrorDetailViewModel
        {
            Error = SelectedItem.Error,
            GoBackCommand = new SimpleCommand(() => { IsErrorDetailViewVisible = false; })
        };
        IsErrorDetailViewVisible = true;
    });

    /// <summary>
    /// Lazy iterator that wraps each error in its own item view model, keeping the list order.
    /// </summary>
    protected IEnumerable<ManeuverErrorListItemViewModel> GetItems()
    {
        foreach (var item in Errors)
        {
            yield return new ManeuverErrorListItemViewModel
            {
                Error = item
            };
        }
    }
}
