/*
 * Backs the interpretation settings view by binding the ATS standard, the primary predicted-values
 * provider and an optional secondary provider to lists and selections, and by writing each change
 * to SettingService. The constructor loads the saved values while _isLoading is true, so setters
 * fill the selections without saving or showing dialogs. Choosing an ATS standard rebuilds the
 * primary list in place and, after loading, resets the primary choice to GLI. Turning the
 * secondary off saves UNKNOWN and remembers the last choice. Picking a secondary other than GLI
 * asks for confirmation and may switch it to GLI before saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyviVia.Enums;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;

namespace DrataRa.ViewModels.Settings.Content;

internal class InterpretationSettingsViewModel : DesertViewModel
{
    /// <summary>
    /// True only while the constructor runs. The setters check it to skip saving and the secondary
    /// warning dialog while saved values are being applied.
    /// </summary>
    private readonly bool _isLoading;
    private ObservableCollection<EnumObject<PredictedValuesProvider>> _primaryProviderList;

    private EnumObject<PredictedValuesProvider> _primaryProviderSelectedValue;
    /// <summary>
    /// Null until first read, then caches whether the saved secondary provider differs from
    /// UNKNOWN.
    /// </summary>
    private bool? _isSecondaryPredictedEnabled;
    /// <summary>
    /// Holds the secondary provider in use when the option was last turned off, so turning it on
    /// again restores it. It stays null until the first turn-off.
    /// </summary>
    private PredictedValuesProvider? _previouslySelectedSecondaryProvider;
    private EnumObject<PredictedValuesProvider> _secondaryProviderSelectedValue;
    private EnumObject<AtsStandard> _atsStandardsSelectedValue;
    private bool _isPrimaryProviderEnabled = true;
    public InterpretationSettingsViewModel() : base(DesertEvent.ComboboxLocalizationRefresh)
    {
        // Must be set before any property below is assigned, or loading the saved values would
        // save them again and could open the secondary warning.
        _isLoading = true;

        var savedAtsStandard = SettingService.GetSingle<AtsStandard>(SettingKey.AtsStandard);
        var primaryProviderValue = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Primary_Predicted_Provider);
        var secondaryProviderValue = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Secondary_Predicted_Provider);

        AtsStandardsList =
        [
            new EnumObject<AtsStandard>(AtsStandard.ATS_2019) { LocalizedDescription = "ATS 2019" },
            new EnumObject<AtsStandard>(AtsStandard.ATS_2021) { LocalizedDescription = "ATS 2021" }
        ];
        AtsStandardsSelectedValue = EnumHelper.GetItemFromList(savedAtsStandard, AtsStandardsList);

        SetAvailablePrimaryAuthors(SettingService.GetSingle<AtsStandard>(SettingKey.AtsStandard));

        // The secondary list is the full provider list sorted by localized description and then
        // pruned. Unlike the primary list, it does not depend on the ATS standard.
        var secondary = new ObservableCollection<EnumObject<PredictedValuesProvider>>(EnumsLists.PredictedValuesProviderList.OrderBy(e => e.LocalizedDescription));
        RemoveUnnecessaryPredictedProviders(secondary);
        SecondaryProviderList = secondary;
        // Selections are made only after both lists are filled, because GetItemFromList looks the
        // saved value up in those lists.
        PrimaryProviderSelectedValue = EnumHelper.GetItemFromList(primaryProviderValue, PrimaryProviderList);
        SecondaryProviderSelectedValue = EnumHelper.GetItemFromList(secondaryProviderValue, SecondaryProviderList);

        _isLoading = false;
    }

    #region COMMANDS

    /// <summary>
    /// Each read of these properties builds a new SimpleCommand.
    /// </summary>
    public SimpleCommand UseSuggestedPrimaryPredictedCommand => new(UseSuggestedPrimaryPredicted);
    public SimpleCommand UseSuggestedSecondaryPredictedCommand => new(UseSuggestedSecondaryPredicted);
    public static SimpleCommand WhyUseSecondaryInfoCommand => new(WhyUseSecondaryInfo);

    #endregion

    #region PROPERTIES

    public static bool IsEnabledInCurrentSwVersion => VersionUtility.IsPlatinumVersion;

    /// <summary>
    /// Mirrors IsSecondaryPredictedEnabled. It has no field of its own, so its change is raised by
    /// hand wherever the source changes.
    /// </summary>
    public bool IsSecondaryPredictedHiperlinkEnabled => IsSecondaryPredictedEnabled;

    private static void WhyUseSecondaryInfo()
    {
        // The message is filled with the main window title and the display text of GLI.
        var message = string.Format(AppResources.WhyChooseSecondaryText, System.Windows.Application.Current.MainWindow.Title, PredictedValuesProvider.GLI.ToCustomString());
        ValneviaMessageBox.Instance.ShowInfoMessage(message);
    }

    private void UseSuggestedSecondaryPredicted()
    {
        var author = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Secondary_Predicted_Provider, true);

        var message = string.Format(AppResources.SuggestedSecondaryPredictedMessage, System.Windows.Application.Current.MainWindow.Title, author.ToCustomString());
        // The change happens only if the user confirms. The assignment goes through the
        // SecondaryProviderSelectedValue setter, which can ask again for a non-GLI provider and
        // then saves the result.
        if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message, AppResources.Change.ToUpper()))
        {
            SecondaryProviderSelectedValue = EnumHelper.GetItemFromList(author, SecondaryProviderList);
        }
    }

    private void UseSuggestedPrimaryPredicted()
    {
        var author = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Primary_Predicted_Provider, true);

        var message = string.Format(AppResources.SuggestedPrimaryPredictedMessage, System.Windows.Application.Current.MainWindow.Title, author.ToCustomString());
        if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message, AppResources.Change.ToUpper()))
        {
            // Going through the property setter also saves the new primary provider.
            PrimaryProviderSelectedValue = EnumHelper.GetItemFromList(author, PrimaryProviderList);
        }
    }

    public ObservableCollection<EnumObject<PredictedValuesProvider>> PrimaryProviderList
    {
        get => _primaryProviderList;
        set => this.ChangeProperty(ref _primaryProviderList, value);
    }

    public bool IsPrimaryProviderEnabled
    {
        get => _isPrimaryProviderEnabled;
        set
        {
            // Raises the change every time, even when the value is the same.
            _isPrimaryProviderEnabled = value;
            NotifyPropertyChanged(nameof(IsPrimaryProviderEnabled));
        }
    }

    public EnumObject<PredictedValuesProvider> PrimaryProviderSelectedValue
    {
        get => _primaryProviderSelectedValue;
        set
        {
            // Saves only after loading and only when an item is selected. A null selection is
            // stored in the field but not saved.
            this.ChangeProperty(ref _primaryProviderSelectedValue, value);
            if (!_isLoading && value?.EnumElement is not null)
            {
                SettingService.UpdateSetting(SettingKey.Primary_Predicted_Provider, true, value.EnumElement);
            }
        }
    }

    public bool IsSecondaryPredictedEnabled
    {
        get
        {
            // Evaluated once; after that, only the setter changes the cached value.
            _isSecondaryPredictedEnabled ??= SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Secondary_Predicted_Provider) != PredictedValuesProvider.UNKNOWN;
            return _isSecondaryPredictedEnabled.Value;
        }

        set
        {
            _isSecondaryPredictedEnabled = value;
            // Turning the option on restores the remembered provider, or else uses the value read
            // with the true flag. Either assignment runs the SecondaryValueCheck path.
            if (value)
            {
                if (_previouslySelectedSecondaryProvider is null)
                {
                    var author = SettingService.GetSingle<PredictedValuesProvider>(SettingKey.Secondary_Predicted_Provider, true);
                    SecondaryProviderSelectedValue = EnumHelper.GetItemFromList(author, SecondaryProviderList);
                }
                else
                {
                    SecondaryProviderSelectedValue = EnumHelper.GetItemFromList(_previouslySelectedSecondaryProvider.Value, SecondaryProviderList);
                }
            }
            else
            {
                // Turning the option off saves UNKNOWN but leaves the selected item in place, so
                // the current choice can be remembered and restored later.
                _previouslySelectedSecondaryProvider = SecondaryProviderSelectedValue.EnumElement;
                SettingService.UpdateSetting(SettingKey.Secondary_Predicted_Provider, true, PredictedValuesProvider.UNKNOWN);
            }

            NotifyPropertyChanged(nameof(IsSecondaryPredictedEnabled));
            NotifyPropertyChanged(nameof(IsSecondaryPredictedHiperlinkEnabled));
        }
    }

    public ObservableCollection<EnumObject<PredictedValuesProvider>> SecondaryProviderList { get; init; }

    public EnumObject<PredictedValuesProvider> SecondaryProviderSelectedValue
    {
        get => _secondaryProviderSelectedValue;
        set
        {
            // SecondaryValueCheck may replace the chosen item with GLI, so the stored value can
            // differ from what the view sent.
            if (!_isLoading && value != null)
            {
                value = SecondaryValueCheck(value);
            }

            this.ChangeProperty(ref _secondaryProviderSelectedValue, value);
        }
    }

    public ObservableCollection<EnumObject<AtsStandard>> AtsStandardsList { get; init; }

    public EnumObject<AtsStandard> AtsStandardsSelectedValue
    {
        get => _atsStandardsSelectedValue;
        set
        {
            // The reference check keeps reselecting the same item from rebuilding the primary list
            // and resetting the primary provider.
            if (ReferenceEquals(_atsStandardsSelectedValue, value))
            {
                return;
            }

            // The list is rebuilt before GLI is selected, because the lookup searches the new
            // list. For example, switching to ATS 2021 leaves only GLI and GLI_Race_Neutral, and
            // the primary becomes GLI.
            SetAvailablePrimaryAuthors(value.EnumElement);
            if (!_isLoading)
            {
                PrimaryProviderSelectedValue = EnumHelper.GetItemFromList(PredictedValuesProvider.GLI, PrimaryProviderList);
                SettingService.UpdateSetting(SettingKey.AtsStandard, true, value.EnumElement);
            }

            // The field is assigned last, after the primary list and selection already match the
            // new standard.
            this.ChangeProperty(ref _atsStandardsSelectedValue, value);
        }
    }

    #endregion

    #region HELPERS

    private EnumObject<PredictedValuesProvider> SecondaryValueCheck(EnumObject<PredictedValuesProvider> value)
    {
        // Any choice other than GLI shows a warning. Confirming swaps the choice to GLI, and
        // declining keeps the user's choice.
        if (value.EnumElement is not PredictedValuesProvider.GLI)
        {
            var message = string.Format(AppResources3.SecondaryAuthorWarningMessage, value.LocalizedDescription, Environment.NewLine);

            if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message))
            {
                value = EnumHelper.GetItemFromList(PredictedValuesProvider.GLI, SecondaryProviderList);
            }
        }

        // Saving happens in every case, including when GLI was picked directly.
        SettingService.UpdateSetting(SettingKey.Secondary_Predicted_Provider, true, value.EnumElement);
        return value;
    }

    #endregion


    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);

        if (appEvent == DesertEvent.ComboboxLocalizationRefresh)
        {
            // A localization refresh raises the hyperlink state again along with the base
            // handling.
            NotifyPropertyChanged(nameof(IsSecondaryPredictedHiperlinkEnabled));
        }
    }


    // providersList is only ObservableCollection so remove unnecessary providers from it
    private static void RemoveUnnecessaryPredictedProviders(ObservableCollection<EnumObject<PredictedValuesProvider>> providersList)
    {
        if (providersList is null)
        {
            return;
        }

        // Pruning happens only when GLI_Pills is in the list; otherwise the list is left
        // untouched.
        if (providersList?.FirstOrDefault(p => p.EnumElement is PredictedValuesProvider.GLI_Pills) == null)
        {
            return;
        }

        // UNKNOWN may be absent, since SingleOrDefault gives null and Remove then removes nothing.
        // Each First call throws if its entry is missing, so all of those entries must be present
        // whenever GLI_Pills is.
        providersList.Remove(providersList.SingleOrDefault(p => p.EnumElement is PredictedValuesProvider.UNKNOWN));
        providersList.Remove(providersList.First(p => p.EnumElement is PredictedValuesProvider.CalcInterpret));
        providersList.Remove(providersList.First(p => p.EnumElement is PredictedValuesProvider.Choi));
        providersList.Remove(providersList.First(p => p.EnumElement is PredictedValuesProvider.Chang_N2));
        providersList.Remove(providersList.First(p => p.EnumElement is PredictedValuesProvider.Chang_N3));
        providersList.Remove(providersList.First(p => p.EnumElement is PredictedValuesProvider.Chang_N4));
        providersList.Remove(providersList.First(p => p.EnumElement is PredictedValuesProvider.Erhardt_1994));
        providersList.Remove(providersList.First(p => p.EnumElement is PredictedValuesProvider.NHANES3_Teculescu_2010));
        providersList.Remove(providersList.First(p => p.EnumElement is PredictedValuesProvider.GLI_Pills));
    }

    private void SetAvailablePrimaryAuthors(AtsStandard atsStandard)
    {
        // The list is created once and then cleared and refilled, so the same collection instance
        // stays bound. The change notification at the end is raised anyway.
        _primaryProviderList ??= [];
        _primaryProviderList.Clear();
        // ATS 2021 offers exactly GLI and then GLI_Race_Neutral, unsorted and unpruned. First
        // throws if either is missing from the source list.
        if (atsStandard == AtsStandard.ATS_2021)
        {
            var gliList = EnumsLists.PredictedValuesProviderList.First(i => i.EnumElement is PredictedValuesProvider.GLI);
            _primaryProviderList.Add(gliList);
            var gliGlobalList = EnumsLists.PredictedValuesProviderList.First(i => i.EnumElement is PredictedValuesProvider.GLI_Race_Neutral);
            _primaryProviderList.Add(gliGlobalList);
        }
        else
        {
            // Every other standard gets the full provider list sorted by localized description,
            // then pruned the same way as the secondary list.
            foreach (var predictedValuesProvider in EnumsLists.PredictedValuesProviderList.OrderBy(e => e.LocalizedDescription))
            {
                _primaryProviderList.Add(predictedValuesProvider);
            }

            RemoveUnnecessaryPredictedProviders(_primaryProviderList);
        }

        NotifyPropertyChanged(nameof(PrimaryProviderList));
    }
}
