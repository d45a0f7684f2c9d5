/*
 * Drives the oximetry results screen. It holds the selected patient's oximetry sessions, the
 * chosen session, and the computed values shown for that session's trial. Loading runs
 * LoadAllSessionsAsync, then SessionChange, then LoadParameterList. LoadParameterList resets the
 * tab and legend flags and, depending on the trial subtype, runs the generic, 6MWT, sleep or
 * Holter analysis. It copies the formatted results into Parameters, SleepOxiParameters or
 * HolterOxiParameters. The tab commands switch groups of visibility flags and header labels that
 * the view binds to. Notes, conditions, distance and subtype changes are saved through
 * IOximetryUnitOfWork; a subtype change reloads the sessions and broadcasts SessionChanged.
 */
using MaterialDesignThemes.Wpf;
using BradeRio;
using BelvaDex;
using ObreVan;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.Enums;
using DrataRa.Helpers.Utilities;
using DrataRa.Interfaces;
using DrataRa.Interfaces.Models;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels.OximetryExam.Results;
using DrataRa.Views;
using DrataRa.Views.OximetryExam.Results;
using DrataRa.Views.OximetryExam.Results.Charts;

namespace DrataRa.ViewModels.OximetryExam.Results;

public class OxiResultsViewModel : DesertViewModel
{
    /// <summary>
    /// Placeholder text for every generic parameter when the trial has no curve points, and for the
    /// supine and non-supine ODI values when the analysis formats them as "NaN".
    /// </summary>
    private const string NullStringValue = "--";
    /// <summary>
    /// Injected configuration. Each read of IsResultComboBoxEnabled and IsStartTestButtonVisible
    /// asks it again, so these two properties do not cache a value.
    /// </summary>
    private readonly IAppConfiguration _appConfiguration;

    /// <summary>
    /// Backing field for CurrentSession. SessionChange writes it directly, so a selection made from
    /// LoadAllSessionsAsync skips the setter's tab reset and its CurrentSession notification.
    /// </summary>
    private OxiSessionViewModel currentSession;

    private ObservableCollection<OxiSessionViewModel> _sessions;

    private string _notes;

    private string _conditions;

    /// <summary>
    /// True only when the selected session's model Id is above zero, which excludes the in-memory
    /// session built by GetToDaySession.
    /// </summary>
    private bool _isEditableSession;
    /// <summary>
    /// Re-entry guard. LoadAllSessionsAsync returns at once while it is set, and SessionChange
    /// clears it only when SessionChange itself was the one that set it.
    /// </summary>
    private bool _isListLoading;

    /// <summary>
    /// The three parameter holders are created lazily by their property getters, so bindings
    /// reading them always get an object.
    /// </summary>
    private OximetryParameterViewModel _parameters;
    private SleepOxiParamenterViewModel _sleepOxiParameters;
    private HolterOxiParameterViewModel _holterOxiParameters;
    /// <summary>
    /// True only while LoadParameter6WT runs SetBorgScaleValues. The Borg setters then still
    /// recompute the change values but do not raise the dyspnea and fatigue events for values that
    /// came from the stored trial.
    /// </summary>
    private bool _sixMwtLoading;

    private bool _is6Wt;
    private bool _isSleep;
    private bool _isHolter;
    private bool _isActivityVisible;
    /// <summary>
    /// Row 4 holds the dyspnea start and end selections and row 5 the fatigue start and end; the
    /// setters raise the matching start or end event.
    /// </summary>
    private EnumObject<BorgScale> _row4Column1Value;
    private EnumObject<BorgScale> _row4Column2Value;
    private EnumObject<BorgScale> _row5Column1Value;
    private EnumObject<BorgScale> _row5Column2Value;
    private EnumObject<BorgScale> _borgValue;
    /// <summary>
    /// Set once from the first non-empty assignment, either in the BorgValue setter or in
    /// SetRowsColumnsValues, and never cleared in this class.
    /// </summary>
    private string _originalBorgValue;
    /// <summary>
    /// Starts true, so the general chart tab is the selected one before any command runs.
    /// </summary>
    private bool _isSelectedGraphButton = true;
    private bool _isSelected6MWTButton;
    private bool _isSelectedAnalyticsButton;
    private bool _isSelectedSleepButton;
    private bool _isSelectedHolterButton;
    private bool _isBorderAndTabChartsPositionVisible;
    private bool _isSpO2LabelChartGeneralVisible;
    private bool _isOxiBarBorderVisible;
    private bool _isBPMLabelChartGeneralVisible;
    private bool _isBmpBarBorderVisible;
    private bool _isTimeSleepLabelChartGeneralVisible;
    private bool _isDesaturationBarBorderVisible;
    private bool _isParameters6WTVisible;
    private bool _isDistance6WTVisible;
    private bool _isSleepAnalysisVisible;
    private bool _isHolterAnalysisVisible;
    private string _leftSideOxiTypeLabel;
    private string _rightSideOxiTypeLabel;
    private Brush _borderLabelFirstBackgroundBrush;
    private Brush _borderLabelSecondBackgroundBrush;
    private bool _isLegend6MWTVisible;
    private bool _isLegendSleepVisible;
    /// <summary>
    /// Created on the first OpenChangeOxyTypePopup and reused afterwards. The TrialSubTypeValue
    /// setter and the APPLY branch of OnOxiEditFormClick reach into it, so the popup must have been
    /// opened before either runs.
    /// </summary>
    private ChangeOxyTypePopup _changeOxyTypePopup;
    /// <summary>
    /// Subtype picked in the change-type popup. SaveApplySpecificAnalysis compares it with the
    /// stored trial's subtype to decide whether anything has to be saved.
    /// </summary>
    private EnumObject<TrialSubTypeCode> _trialSubTypeValue;

    public OxiSessionViewModel CurrentSession
    {
        get => currentSession;
        set
        {
            // This is a reference comparison, so choosing the same view model again does nothing,
            // while a reloaded object with the same Id still goes through the full switch.
            if (value == currentSession) return;

            // SessionChange runs first because it loads the parameters and sets the tab flags.
            // GraphButtonCommandManagement then returns the view to the general chart tab. A null
            // value still resets the tabs and notifies, but SessionChange ignores it, so the
            // current session stays the same.
            SessionChange(value);

            GraphButtonCommandManagement();

            NotifyPropertyChanged(nameof(CurrentSession));
        }
    }

    public ObservableCollection<OxiSessionViewModel> Sessions
    {
        get => _sessions;
        set => ChangeProperty(ref _sessions, value);
    }

    /// <summary>
    /// The setter writes the text into the current session's MedicalReport, turning null into an
    /// empty string, so CurrentSession must be set first. The database write happens separately, in
    /// SaveNotes, when the Session_NotesChanged event arrives.
    /// </summary>
    public string Notes
    {
        get => _notes;
        set
        {
            CurrentSession.Model.MedicalReport = value ?? string.Empty;
            ChangeProperty(ref _notes, value);
        }
    }

    /// <summary>
    /// Mirrors Notes but copies the value into TestConditions unchanged, null included.
    /// SaveConditions persists it when Session_ConditionsChanged arrives.
    /// </summary>
    public string Conditions
    {
        get => _conditions;
        set
        {
            CurrentSession.Model.TestConditions = value;
            ChangeProperty(ref _conditions, value);
        }
    }

    public bool IsEditableSession
    {
        get => _isEditableSession;
        set => ChangeProperty(ref _isEditableSession, value);
    }

    public bool IsListLoading
    {
        get => _isListLoading;
        set => ChangeProperty(ref _isListLoading, value);
    }

    /// <summary>
    /// The getter creates the instance on first read. The loaders overwrite its fields on every
    /// session change instead of replacing the object.
    /// </summary>
    public OximetryParameterViewModel Parameters
    {
        get => _parameters ?? (_parameters = new OximetryParameterViewModel());
        set => ChangeProperty(ref _parameters, value);
    }

    public SleepOxiParamenterViewModel SleepOxiParameters
    {
        get => _sleepOxiParameters ?? (_sleepOxiParameters = new SleepOxiParamenterViewModel());
        set => ChangeProperty(ref _sleepOxiParameters, value);
    }

    public HolterOxiParameterViewModel HolterOxiParameters
    {
        get => _holterOxiParameters ?? (_holterOxiParameters = new HolterOxiParameterViewModel());
        set => ChangeProperty(ref _holterOxiParameters, value);
    }

    public bool Is6WT
    {
        get => _is6Wt;
        set => ChangeProperty(ref _is6Wt, value);
    }

    public bool IsSleep
    {
        get => _isSleep;
        set => ChangeProperty(ref _isSleep, value);
    }

    public bool IsHolter
    {
        get => _isHolter;
        set => ChangeProperty(ref _isHolter, value);
    }

    public bool IsActivityVisible
    {
        get => _isActivityVisible;
        set => ChangeProperty(ref _isActivityVisible, value);
    }

    /// <summary>
    /// Static and read from VersionUtility. OnEventChanged raises its change notification again
    /// when the oximetry patient changes.
    /// </summary>
    public static bool IsPlatinumVersion => VersionUtility.IsPlatinumVersion;

    public bool IsResultComboBoxEnabled => _appConfiguration.CanNavigateToAnotherSession;

    /// <summary>
    /// Shared list that SetBorgScaleValues searches to turn a stored score into the matching entry,
    /// so the selector receives an item from the same list it displays.
    /// </summary>
    public static List<EnumObject<BorgScale>> BorgValues => EnumsLists.BorgScaleList;

    public bool IsStartTestButtonVisible => _appConfiguration.CanPerformRealTimeTests;

    /// <summary>
    /// Dyspnea start selector. It stores the value, recomputes Parameters.DyspneaCHG with isFatigue
    /// set to false, and, outside the 6MWT load, raises OnChangeDyspneaStart with the BorgScale
    /// value as an integer.
    /// </summary>
    public EnumObject<BorgScale> Row4Column1Value
    {
        get => _row4Column1Value;
        set
        {
            if (_row4Column1Value == value) return;
            _row4Column1Value = value;

            ChangeProperty(ref _row4Column1Value, value);
            SetRowsColumnsValues(_row4Column1Value, _row4Column2Value, false);

            if (!_sixMwtLoading)
            {
                OnChangeDyspneaStart?.Invoke((int)value.EnumElement);
            }
        }
    }
    /// <summary>
    /// Dyspnea end selector. It works like Row4Column1Value but raises OnChangeDyspneaEnd.
    /// </summary>
    public EnumObject<BorgScale> Row4Column2Value
    {
        get => _row4Column2Value;
        set
        {
            if (_row4Column2Value == value) return;
            _row4Column2Value = value;

            ChangeProperty(ref _row4Column2Value, value);
            SetRowsColumnsValues(_row4Column1Value, _row4Column2Value, false);

            if (!_sixMwtLoading)
            {
                OnChangeDyspneaEnd?.Invoke((int)value.EnumElement);
            }
        }
    }
    /// <summary>
    /// Fatigue start selector. It uses the default isFatigue of true, so Parameters.FatigueCHG is
    /// recomputed, and it raises OnChangeFatigueStart outside the 6MWT load.
    /// </summary>
    public EnumObject<BorgScale> Row5Column1Value
    {
        get => _row5Column1Value;
        set
        {
            if (_row5Column1Value == value) return;
            _row5Column1Value = value;

            ChangeProperty(ref _row5Column1Value, value);
            SetRowsColumnsValues(_row5Column1Value, _row5Column2Value);

            if (!_sixMwtLoading)
            {
                OnChangeFatigueStart?.Invoke((int)value.EnumElement);
            }
        }
    }
    /// <summary>
    /// Fatigue end selector. It updates FatigueCHG from the row 5 pair and raises
    /// OnChangeFatigueEnd.
    /// </summary>
    public EnumObject<BorgScale> Row5Column2Value
    {
        get => _row5Column2Value;
        set
        {
            if (_row5Column2Value == value) return;
            _row5Column2Value = value;

            ChangeProperty(ref _row5Column2Value, value);
            SetRowsColumnsValues(_row5Column1Value, _row5Column2Value);

            if (!_sixMwtLoading)
            {
                OnChangeFatigueEnd?.Invoke((int)value.EnumElement);
            }
        }
    }
    /// <summary>
    /// On the first value with a description, it records that description in _originalBorgValue. It
    /// then writes the field again by reflection and notifies by hand, the same pattern
    /// TrialSubTypeValue explains for the base class's generic setter.
    /// </summary>
    public EnumObject<BorgScale> BorgValue
    {
        get => _borgValue;
        set
        {
            if (_borgValue == value) return;
            ChangeProperty(ref _borgValue, value);

            if (string.IsNullOrEmpty(_originalBorgValue))
            {
                _originalBorgValue = _borgValue.LocalizedDescription;
            }

            GetType().GetField("_borgValue", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(this, value);
            NotifyPropertyChanged(nameof(BorgValue));
        }
    }

    /// <summary>
    /// The five tab selection flags below are set as a group by the tab commands and by
    /// LoadParameterList, with exactly one of them true after each command.
    /// </summary>
    public bool IsSelectedGraphButton
    {
        get => _isSelectedGraphButton;
        set
        {
            if (value == _isSelectedGraphButton) return;

            ChangeProperty(ref _isSelectedGraphButton, value);
        }
    }

    public bool IsSelected6MWTButton
    {
        get => _isSelected6MWTButton;
        set
        {
            if (value == _isSelected6MWTButton) return;

            ChangeProperty(ref _isSelected6MWTButton, value);
        }
    }

    public bool IsSelectedAnalyticsButton
    {
        get => _isSelectedAnalyticsButton;
        set
        {
            if (value == _isSelectedAnalyticsButton) return;

            ChangeProperty(ref _isSelectedAnalyticsButton, value);
        }
    }

    public bool IsSelectedSleepButton
    {
        get => _isSelectedSleepButton;
        set
        {
            if (value == _isSelectedSleepButton) return;

            ChangeProperty(ref _isSelectedSleepButton, value);
        }
    }

    public bool IsSelectedHolterButton
    {
        get => _isSelectedHolterButton;
        set
        {
            if (value == _isSelectedHolterButton) return;

            ChangeProperty(ref _isSelectedHolterButton, value);
        }
    }

    /// <summary>
    /// Only ActivityButtonCommand sets this to true; every other tab command and
    /// GraphButtonCommandManagement set it to false.
    /// </summary>
    public bool IsBorderAndTabChartsPositionVisible
    {
        get => _isBorderAndTabChartsPositionVisible;
        set
        {
            if (value == _isBorderAndTabChartsPositionVisible) return;

            ChangeProperty(ref _isBorderAndTabChartsPositionVisible, value);
        }
    }

    /// <summary>
    /// The label and bar flags from here to IsDesaturationBarBorderVisible show the general SpO2
    /// and BPM headers on the graph tab, and the desaturation bar on the sleep and Holter tabs.
    /// </summary>
    public bool IsSpO2LabelChartGeneralVisible
    {
        get => _isSpO2LabelChartGeneralVisible;
        set
        {
            if (value == _isSpO2LabelChartGeneralVisible) return;

            ChangeProperty(ref _isSpO2LabelChartGeneralVisible, value);
        }
    }

    public bool IsOxiBarBorderVisible
    {
        get => _isOxiBarBorderVisible;
        set
        {
            if (value == _isOxiBarBorderVisible) return;

            ChangeProperty(ref _isOxiBarBorderVisible, value);
        }
    }

    public bool IsBPMLabelChartGeneralVisible
    {
        get => _isBPMLabelChartGeneralVisible;
        set
        {
            if (value == _isBPMLabelChartGeneralVisible) return;

            ChangeProperty(ref _isBPMLabelChartGeneralVisible, value);
        }
    }

    public bool IsBmpBarBorderVisible
    {
        get => _isBmpBarBorderVisible;
        set
        {
            if (value == _isBmpBarBorderVisible) return;

            ChangeProperty(ref _isBmpBarBorderVisible, value);
        }
    }

    public bool IsTimeSleepLabelChartGeneralVisible
    {
        get => _isTimeSleepLabelChartGeneralVisible;
        set
        {
            if (value == _isTimeSleepLabelChartGeneralVisible) return;

            ChangeProperty(ref _isTimeSleepLabelChartGeneralVisible, value);
        }
    }

    public bool IsDesaturationBarBorderVisible
    {
        get => _isDesaturationBarBorderVisible;
        set
        {
            if (value == _isDesaturationBarBorderVisible) return;

            ChangeProperty(ref _isDesaturationBarBorderVisible, value);
        }
    }

    /// <summary>
    /// The 6MWT parameter and distance panels are shown only by Button6MWTCommand.
    /// </summary>
    public bool IsParameters6WTVisible
    {
        get => _isParameters6WTVisible;
        set
        {
            if (value == _isParameters6WTVisible) return;

            ChangeProperty(ref _isParameters6WTVisible, value);
        }
    }

    public bool IsDistance6WTVisible
    {
        get => _isDistance6WTVisible;
        set
        {
            if (value == _isDistance6WTVisible) return;

            ChangeProperty(ref _isDistance6WTVisible, value);
        }
    }

    public bool IsSleepAnalysisVisible
    {
        get => _isSleepAnalysisVisible;
        set
        {
            if (value == _isSleepAnalysisVisible) return;

            ChangeProperty(ref _isSleepAnalysisVisible, value);
        }
    }

    public bool IsHolterAnalysisVisible
    {
        get => _isHolterAnalysisVisible;
        set
        {
            if (value == _isHolterAnalysisVisible) return;

            ChangeProperty(ref _isHolterAnalysisVisible, value);
        }
    }

    /// <summary>
    /// Header texts shown above the two panels; each tab command sets both texts from the localized
    /// resources.
    /// </summary>
    public string LeftSideOxiTypeLabel
    {
        get => _leftSideOxiTypeLabel;
        set => ChangeProperty(ref _leftSideOxiTypeLabel, value);
    }

    public string RightSideOxiTypeLabel
    {
        get => _rightSideOxiTypeLabel;
        set => ChangeProperty(ref _rightSideOxiTypeLabel, value);
    }

    /// <summary>
    /// Compared with Equals before being assigned, so setting the same brush again raises no
    /// notification.
    /// </summary>
    public Brush BorderLabelFirstBackgroundBrush
    {
        get => _borderLabelFirstBackgroundBrush;
        set
        {
            if (Equals(value, _borderLabelFirstBackgroundBrush)) return;

            ChangeProperty(ref _borderLabelFirstBackgroundBrush, value);
        }
    }

    public Brush BorderLabelSecondBackgroundBrush
    {
        get => _borderLabelSecondBackgroundBrush;
        set
        {
            if (Equals(value, _borderLabelSecondBackgroundBrush)) return;

            ChangeProperty(ref _borderLabelSecondBackgroundBrush, value);
        }
    }

    public bool IsLegend6MWTVisible
    {
        get => _isLegend6MWTVisible;
        set => ChangeProperty(ref _isLegend6MWTVisible, value);
    }

    public bool IsLegendSleepVisible
    {
        get => _isLegendSleepVisible;
        set => ChangeProperty(ref _isLegendSleepVisible, value);
    }

    /// <summary>
    /// Static list that feeds the change-type popup's combo box.
    /// </summary>
    public static List<EnumObject<TrialSubTypeCode>> TrialSubType => EnumsLists.TrialSubType;

    /// <summary>
    /// Besides storing the value, it moves the popup's combo box to the matching row: Monitor is 0,
    /// 6MWT 1, Sleep 2 and Holter 3. Any other subtype gives -1, which leaves the WPF combo box
    /// with nothing selected. It needs _changeOxyTypePopup to exist already.
    /// </summary>
    public EnumObject<TrialSubTypeCode> TrialSubTypeValue
    {
        get => _trialSubTypeValue;
        set
        {
            if (_trialSubTypeValue == value) return;

            ChangeProperty(ref _trialSubTypeValue, value);

            // settaggio per impedire al setter generico della classe VALNEVIA, di settare il valore del oggetto TrialSubTypeCode
            // perchè userebbe l'indice della property MedicalReport (26251) e non quello di TrialSubType
            GetType().GetField(nameof(_trialSubTypeValue), BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(this, value);

            // questo controllo serve per la desincronizzazione tra combobox e lista delle opzioni del cambiamento della modalità
            _changeOxyTypePopup.ComboBoxTrialSubType.SelectedIndex = value.EnumElement switch
            {
                TrialSubTypeCode.OxiMonitor => 0,
                TrialSubTypeCode.Oxi6MWT => 1,
                TrialSubTypeCode.OxiSleep => 2,
                TrialSubTypeCode.OxiHolter => 3,
                _ => -1
            };

            // The explicit notification follows the reflection write, so the view reads the value
            // stored last.
            NotifyPropertyChanged(nameof(TrialSubTypeValue));
        }
    }

    // GENERAL CLASS PROPERTY

    public OxiResultsViewModel(IAppConfiguration appConfiguration) : base(DesertEvent.OxiPatientChanged,
        DesertEvent.Session_NotesChanged, DesertEvent.Session_ConditionsChanged)
    {
        // The base constructor gets the three events this class handles in OnEventChanged.
        // Sessions starts empty because LoadAllSessionsAsync only ever adds to it.
        _appConfiguration = appConfiguration;
        Sessions = [];
    }

    // GENERAL CLASS METHODS

    public RelayCommand EditOxiCommand =>
        new RelayCommand(OnOxiEditFormClick);

    /// <summary>
    /// Each command property builds a new command object every time it is read.
    /// </summary>
    public SimpleCommand CloseCommand => new SimpleCommand(Cancel);

    public SimpleCommand SaveCommand => new SimpleCommand(SaveApplySpecificAnalysis);

    public SimpleCommand ShowDefParameterDocumentCommand => new SimpleCommand(ShowDefParameterDocument);

    public SimpleCommand GraphButtonCommand => new SimpleCommand(GraphButtonCommandManagement);

    /// <summary>
    /// Selects the general chart tab: SpO2 and BPM labels and bars are shown, the 6MWT, sleep and
    /// Holter panels are hidden, and the headers read SpO2 and pulse. The CurrentSession setter
    /// also calls it, so every session switch returns the view to this tab.
    /// </summary>
    private void GraphButtonCommandManagement()
    {
        IsSelectedGraphButton = true;
        IsSelected6MWTButton = IsSelectedAnalyticsButton = IsSelectedSleepButton = IsSelectedHolterButton = false;
        IsBorderAndTabChartsPositionVisible = false;
        BorderLabelFirstBackgroundBrush = ResourcesUtility.OximetrySpo2Brush;
        BorderLabelSecondBackgroundBrush = ResourcesUtility.PrimaryBrush;

        // visibilità label dei grafici
        IsSpO2LabelChartGeneralVisible = true;
        IsOxiBarBorderVisible = true;
        IsBPMLabelChartGeneralVisible = true;
        IsBmpBarBorderVisible = true;
        IsTimeSleepLabelChartGeneralVisible = false;
        IsDesaturationBarBorderVisible = false;
        // visibilità parametri 6WMT
        IsParameters6WTVisible = false;
        IsDistance6WTVisible = false;
        // visibilità parametri Sleep
        IsSleepAnalysisVisible = false;
        // visibilità parametri Holter
        IsHolterAnalysisVisible = false;
        // header personalizzati
        LeftSideOxiTypeLabel = AppResources.SpO2; // "SpO2";
        RightSideOxiTypeLabel = AppResources.BpmPulse; // "Bpm / min";  
    }

    /// <summary>
    /// Selects the 6MWT tab. It hides all general chart labels and bars, paints both label borders
    /// with the desaturation shadow brush, and shows the walk parameters and distance panels.
    /// </summary>
    public SimpleCommand Button6MWTCommand => new SimpleCommand(() =>
    {
        IsSelected6MWTButton = true;
        IsSelectedGraphButton = IsSelectedAnalyticsButton = IsSelectedSleepButton = IsSelectedHolterButton = false;
        IsBorderAndTabChartsPositionVisible = false;
        BorderLabelFirstBackgroundBrush = ResourcesUtility.OximetryDesatShadowBrush;
        BorderLabelSecondBackgroundBrush = ResourcesUtility.OximetryDesatShadowBrush;

        // visibilità label dei grafici
        IsSpO2LabelChartGeneralVisible = false;
        IsOxiBarBorderVisible = false;
        IsBPMLabelChartGeneralVisible = false;
        IsBmpBarBorderVisible = false;
        IsTimeSleepLabelChartGeneralVisible = false;
        IsDesaturationBarBorderVisible = false;
        // visibilità parametri 6WMT
        IsParameters6WTVisible = true;
        IsDistance6WTVisible = true;
        // visibilità parametri Sleep
        IsSleepAnalysisVisible = false;
        // visibilità parametri Holter
        IsHolterAnalysisVisible = false;
        // header personalizzati
        LeftSideOxiTypeLabel = AppResources.WalkTestAnalysis; // "Walk Test Analysis";
        RightSideOxiTypeLabel = AppResources.Distance; // "Distance";
    });

    /// <summary>
    /// Selects the sleep tab. It shows the desaturation bar and the sleep analysis panel, hides the
    /// 6MWT and Holter panels, and sets sleep-specific headers.
    /// </summary>
    public SimpleCommand SleepButtonCommand => new SimpleCommand(() =>
    {
        IsSelectedSleepButton = true;
        IsSelectedGraphButton = IsSelectedAnalyticsButton = IsSelectedHolterButton = false;
        IsSelected6MWTButton = false;
        IsBorderAndTabChartsPositionVisible = false;
        BorderLabelFirstBackgroundBrush = ResourcesUtility.OximetryDesatShadowBrush;
        BorderLabelSecondBackgroundBrush = ResourcesUtility.OximetryDesatShadowBrush;

        // visibilità label dei grafici
        IsSpO2LabelChartGeneralVisible = false;
        IsOxiBarBorderVisible = false;
        IsBPMLabelChartGeneralVisible = false;
        IsBmpBarBorderVisible = false;
        IsTimeSleepLabelChartGeneralVisible = false;
        IsDesaturationBarBorderVisible = true;
        // visibilità parametri 6WMT
        IsParameters6WTVisible = false;
        IsDistance6WTVisible = false;
        // visibilità parametri Sleep
        IsSleepAnalysisVisible = true;
        // visibilità parametri Holter
        IsHolterAnalysisVisible = false;
        // header personalizzati
        LeftSideOxiTypeLabel = AppResources2.SleepTestAnalysis; // "Sleep Test Analysis";
        RightSideOxiTypeLabel = AppResources2.DesaturationPulse; // "Desaturation & Pulse";
    });

    /// <summary>
    /// Selects the activity tab. Only the selection flags and the chart-position border change;
    /// labels, panels and headers keep whatever the previous tab set.
    /// </summary>
    public SimpleCommand ActivityButtonCommand => new SimpleCommand(() =>
    {
        IsSelectedAnalyticsButton = true;
        IsSelectedGraphButton = IsSelected6MWTButton = IsSelectedSleepButton = IsSelectedHolterButton = false;
        IsBorderAndTabChartsPositionVisible = true;
    });

    /// <summary>
    /// Selects the Holter tab. It works like the sleep tab but shows the Holter panel instead of
    /// the sleep one, with a Holter left header and the same right header.
    /// </summary>
    public SimpleCommand HolterButtonCommand => new SimpleCommand(() =>
    {
        IsSelectedHolterButton = true;
        IsSelectedGraphButton = IsSelected6MWTButton = IsSelectedAnalyticsButton = IsSelectedSleepButton = false;
        IsBorderAndTabChartsPositionVisible = false;
        BorderLabelFirstBackgroundBrush = ResourcesUtility.OximetryDesatShadowBrush;
        BorderLabelSecondBackgroundBrush = ResourcesUtility.OximetryDesatShadowBrush;

        // visibilità label dei grafici
        IsSpO2LabelChartGeneralVisible = false;
        IsOxiBarBorderVisible = false;
        IsBPMLabelChartGeneralVisible = false;
        IsBmpBarBorderVisible = false;
        IsTimeSleepLabelChartGeneralVisible = false;
        IsDesaturationBarBorderVisible = true;
        // visibilità parametri 6WMT
        IsParameters6WTVisible = false;
        IsDistance6WTVisible = false;
        // visibilità parametri Sleep
        IsSleepAnalysisVisible = false;
        // visibilità parametri Holter
        IsHolterAnalysisVisible = true;
        // header personalizzati
        LeftSideOxiTypeLabel = AppResources4.HolterAnalysis; // "Holter Analysis";
        RightSideOxiTypeLabel = AppResources2.DesaturationPulse; // "Desaturation & Pulse"; 
    });

    public SimpleCommand OpenChangeOxiTypeCommand => new SimpleCommand(OpenChangeOxyTypePopup);

    public SimpleCommand OpenEditOximetryCommand => new SimpleCommand(OpenEditOximetryPopup);

    /// <summary>
    /// OnChangeSelection fires at the end of every SessionChange. The four Borg events carry the
    /// BorgScale value as an integer. The two edit events fire after OnOxiEditFormClick has closed
    /// the popup.
    /// </summary>
    public event Action OnChangeSelection;
    public event Action<int> OnChangeDyspneaStart;
    public event Action<int> OnChangeDyspneaEnd;
    public event Action<int> OnChangeFatigueStart;
    public event Action<int> OnChangeFatigueEnd;
    public event Action OnButtonEditPhases;
    public event Action OnButtonEditArtefacts;
    public SimpleCommand OpenEditCustomPhasesCommand => new SimpleCommand(OpenEditCustomPhasesWindow);

    /// <summary>
    /// Closes whichever popup PopupUtility currently shows, which is the change-type popup when
    /// CloseCommand runs from it.
    /// </summary>
    private void Cancel()
    {
        PopupUtility.ClosePopup();
    }

    /// <summary>
    /// If the chosen subtype equals the stored one, it only closes the popup. Otherwise the work is
    /// queued on the UI dispatcher. Choosing 6MWT rebuilds the phases, and any other subtype saves
    /// the TrialSubType property. It then clears and reloads all sessions, reselects the one whose
    /// Id matches SelectedPatientUtility.CurrentSelectedSession, closes the popup, broadcasts
    /// SessionChanged, and stores the reloaded model back as the selected session.
    /// </summary>
    private void SaveApplySpecificAnalysis()
    {
        // se non è stata cambiata la modalità di sessione, si esce dalla finestra
        if (_trialSubTypeValue.EnumElement == CurrentSession.Model.TrialOxi!.TrialSubType)
        {
            PopupUtility.ClosePopup();
            return;
        }

        Application.Current.Dispatcher.BeginInvoke(new Func<Task>(async () =>
        {
            // se sono stati impostati i 6MWT... bisogna cancellare le fasi precedenti creare quelle di inizio e fine valutazione (altrimenti disegnerebbe tutte le altre)
            if (_trialSubTypeValue.EnumElement == TrialSubTypeCode.Oxi6MWT)
            {
                await ResetAndCreate6MwtPhasesAsync();
            }
            else
            {
                // salvataggio sul database DESERT
                await SaveTrialOxiProperty(_trialSubTypeValue.EnumElement, nameof(TrialSubType));
            }

            // cancella tutti gli elementi
            Sessions.Clear();

            // ricarica tutto aggiornato
            await LoadAllSessionsAsync();

            // SessionChange ignores null, so the old reference stays until LoadSessionById assigns
            // the reloaded view model, which is a different object and therefore passes the
            // setter's reference check.
            CurrentSession = null;
            // With isLastTest false, the match is by Id. If no reloaded session has that Id,
            // CurrentSession keeps the pre-reload object.
            LoadSessionById(SelectedPatientUtility.CurrentSelectedSession.Id, false);
            PopupUtility.ClosePopup();
            NotifyPropertyChanged(nameof(CurrentSession));

            // Other listeners get the SessionChanged event only after the reload and reselection,
            // so they read the new subtype.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SessionChanged, this);

            SelectedPatientUtility.CurrentSelectedSession = CurrentSession.Model;
        }));
    }

    /// <summary>
    /// Loads an untracked copy of the trial, sets the new subtype, and drops every phase that is
    /// neither Baseline nor Recovery. When curve points exist, it adds any missing start and end
    /// phases and saves the phases with SubstitutePhasesArtifactsAndO2StepsInOxyTrialByIdAsync. If
    /// the trial is not found or has no curve points, it returns before that save, so the new
    /// subtype is not written either.
    /// </summary>
    private async Task ResetAndCreate6MwtPhasesAsync()
    {
        IOximetryUnitOfWork oximetryService = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>();
        TrialOxi trialOxi = await oximetryService.GetOxiTrialByIdNoTrackAsync(CurrentSession.Model.TrialOxi.Id);

        if (trialOxi == null)
        {
            return;
        }

        trialOxi.TrialSubType = _trialSubTypeValue.EnumElement;

        // cancella le fasi precedenti
        List<TrialOxiPhase> phasesList = trialOxi.Phases.Where(p => p.OxiPhase.PhaseType != PhaseType.Baseline && p.OxiPhase.PhaseType != PhaseType.Recovery).ToList();

        if (phasesList != null)
        {
            // Removal walks a separate list built with ToList, so the Phases collection is not
            // changed while it is being enumerated.
            foreach (TrialOxiPhase phase in phasesList)
            {
                trialOxi.Phases.Remove(phase);
            }
        }

        // se non c'è almeno un punto sulla curva, esce dall'analisi
        if (!trialOxi.CurvePoints.Any())
        {
            return;
        }

        // aggiunge almeno le due fasi obbligatorie di metà test per la riesecuzione dell'analisi (prende il primo e l'ultimo elemento e li divide in tre)
        DateTime startDate = ((CurvePointOxi)trialOxi.CurvePoints.First()).TimeStamp;
        DateTime endDate = ((CurvePointOxi)trialOxi.CurvePoints.Last()).TimeStamp;
        // This is a third of the recording, not a fixed three minutes. For example, first point at
        // 0 s and last at 720 s give 240 s, so the start phase covers 0–240 s and the end phase
        // 480–720 s.
        TimeSpan threeMinutes = (endDate - startDate) / 3;

        // fase iniziale
        if (trialOxi.Phases.All(p => p.OxiPhase.PhaseType != PhaseType.Baseline))
        {
            // Added only when no Baseline phase survived the removal. It spans the first third,
            // with OxiPhaseId 1.
            TrialOxiPhase initialPhase = new TrialOxiPhase
            {
                StartTime = startDate,
                EndTime = startDate + threeMinutes,
                OxiPhaseId = 1
            };
            trialOxi.Phases.Add(initialPhase);
        }

        // fase finale
        if (trialOxi.Phases.All(p => p.OxiPhase?.PhaseType != PhaseType.Recovery))
        {
            // Added only when no Recovery phase remains. It spans the last third, with OxiPhaseId
            // 3.
            TrialOxiPhase endPhase = new TrialOxiPhase
            {
                StartTime = endDate - threeMinutes,
                EndTime = endDate,
                OxiPhaseId = 3
            };
            trialOxi.Phases.Add(endPhase);
        }

        // salva tutte le modifiche al database
        await oximetryService.SubstitutePhasesArtifactsAndO2StepsInOxyTrialByIdAsync(trialOxi);
    }

    /// <summary>
    /// The popup is created once with this view model as its DataContext. After it is shown,
    /// TrialSubTypeValue is set from the current trial, which also syncs the combo box index, so
    /// each opening starts from the stored subtype.
    /// </summary>
    private void OpenChangeOxyTypePopup()
    {
        _changeOxyTypePopup ??= new ChangeOxyTypePopup { DataContext = this };

        PopupUtility.ShowNewPopup(_changeOxyTypePopup, PopupType.CENTER_WINDOW);
        TrialSubTypeValue = EnumsLists.TrialSubType.FirstOrDefault(element => element.EnumElement == CurrentSession.Model.TrialOxi!.TrialSubType);
    }

    private void OpenEditOximetryPopup()
    {
        // Shows the full oximetry chart for the current trial Id, passing true as its second
        // argument, and binds it to this view model.
        PopupUtility.ShowNewPopup(new FullOximetryChart(CurrentSession.Model.TrialOxi!.Id, true) { DataContext = this }, PopupType.GENERAL_POPUP);
    }

    /// <summary>
    /// Opens the custom-phases window as a modal dialog centred on the main window, with a new
    /// EditCustomPhasesViewModel each time. The main window is dimmed to half opacity and restored
    /// by the Closed handler. ShowDialog blocks until the window closes.
    /// </summary>
    private void OpenEditCustomPhasesWindow()
    {
        EditCustomPhasesViewModel eCPVM = new EditCustomPhasesViewModel();
        EditCustomPhasesControl eCPC = new EditCustomPhasesControl
        {
            DataContext = eCPVM,
            Owner = Application.Current.MainWindow,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            WindowStyle = WindowStyle.None
        };

        if (Application.Current.MainWindow != null)
        {
            Application.Current.MainWindow.Opacity = .5;
        }

        eCPC.Closed += (s, e) =>
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Opacity = 1;
            }
        };

        eCPC.ShowDialog();
    }

    /// <summary>
    /// The command parameter selects the action. ARTEFACTS and PHASES first close the popup, then
    /// raise their edit event. APPLY reveals the combo box and save button inside the change-type
    /// popup. Any other value does nothing.
    /// </summary>
    private void OnOxiEditFormClick(object sender)
    {
        switch ((string)sender)
        {
            case "ARTEFACTS":
                Cancel();
                OnButtonEditArtefacts?.Invoke();
                break;
            case "PHASES":
                Cancel();
                OnButtonEditPhases?.Invoke();
                break;
            case "APPLY":
                _changeOxyTypePopup.ComboBoxTrialSubType.Visibility = _changeOxyTypePopup.SaveButton.Visibility = Visibility.Visible;
                break;
        }
    }

    /// <summary>
    /// Queues the action on the WPF dispatcher and returns a task that finishes when it has run, so
    /// the async loader can change the bound Sessions collection on the UI thread.
    /// </summary>
    private static Task Execute(Action action)
    {
        return Application.Current.Dispatcher.BeginInvoke(action).Task;
    }

    /// <summary>
    /// Runs after the base handling. For notes and conditions it awaits the database save before
    /// notifying, and for a patient change it only refreshes IsPlatinumVersion.
    /// </summary>
    public override async void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);

        switch (appEvent)
        {
            case DesertEvent.Session_NotesChanged:
                await SaveNotes();
                NotifyPropertyChanged(nameof(Notes));
                break;

            case DesertEvent.Session_ConditionsChanged:
                await SaveConditions();
                NotifyPropertyChanged(nameof(Conditions));
                break;
            case DesertEvent.OxiPatientChanged:
                NotifyPropertyChanged(nameof(IsPlatinumVersion));
                break;
        }
    }

    /// <summary>
    /// Loads the selected patient's sessions from the database, adding a placeholder from
    /// GetToDaySession when there are none. Sessions without trials are skipped. Each kept session
    /// is wrapped and added on the UI thread. IsListLoading guards against overlapping runs and is
    /// still set while the first session is selected, so SessionChange leaves the flag alone.
    /// </summary>
    internal async Task LoadAllSessionsAsync()
    {
        if (IsListLoading)
        {
            return;
        }

        SeltaVel.ValneviaLogger.WriteDebugLog("--- START LoadAllSessionsAsync");

        IsListLoading = true;

        using (IOximetryUnitOfWork oximetryUnitOfWork = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>())
        {
            List<SessionOxi> dbOxiSessions = await oximetryUnitOfWork.GetSessions(SelectedPatientUtility.CurrentSelectedPatient.Id);

            if (dbOxiSessions.Count == 0)
            {
                // The placeholder is built in memory and always carries one trial, so it passes
                // the empty-trials check below.
                dbOxiSessions.Add(GetToDaySession());
            }

            foreach (SessionOxi dbOxiSession in dbOxiSessions)
            {
                if (dbOxiSession.Trials.Count <= 0)
                {
                    continue;
                }

                // Query trials device to have them if the session is not selected.
                dbOxiSession.Trials.ForEach(trial =>
                {
                    _ = trial.Device;
                });

                // Each add is awaited separately, so sessions appear one by one in database order.
                await Execute(() =>
                {
                    Sessions.Add(new OxiSessionViewModel(dbOxiSession));
                });
            }

            // It selects only when nothing is selected yet, and calls SessionChange rather than
            // the setter. A reload with a session already chosen, as in SaveApplySpecificAnalysis,
            // leaves the choice to the caller.
            if (currentSession == null && Sessions.Any())
            {
                // execute is needed to fix a weird behaviour.
                await Execute(() =>
                {
                    SessionChange(Sessions[0]);
                });
            }

            IsListLoading = false;

            SeltaVel.ValneviaLogger.WriteDebugLog("--- END LoadAllSessionsAsync");
        }
    }

    /// <summary>
    /// With isLastTest true, it picks the first session in list order whose Id is non-zero and
    /// ignores sessionId. Otherwise it picks the first session whose Id equals sessionId. For
    /// example, with Ids 12, 7 and 3, true gives 12, 7 gives 7, and 99 changes nothing. A match is
    /// assigned through the CurrentSession setter.
    /// </summary>
    internal void LoadSessionById(int sessionId, bool isLastTest)
    {
        OxiSessionViewModel newSession = null;

        IsListLoading = true;

        foreach (OxiSessionViewModel oxiSessionViewModel in Sessions)
        {
            if (oxiSessionViewModel is null)
            {
                continue;
            }

            OxiSessionViewModel lastOxiSessionViewModel = oxiSessionViewModel;

            if (isLastTest)
            {
                if (oxiSessionViewModel.Model.Id == 0)
                {
                    continue;
                }

                newSession = lastOxiSessionViewModel;
                break;

            }

            if (oxiSessionViewModel.Model.Id != sessionId)
            {
                continue;
            }

            newSession = lastOxiSessionViewModel;
            break;

        }

        if (newSession != null)
        {
            CurrentSession = newSession;
        }

        IsListLoading = false;
    }

    /// <summary>
    /// Returns when either side is null. It recomputes FatigueCHG or DyspneaCHG, passing the
    /// smaller enum index first so GetChg never sees a negative span. For example, start index 5
    /// and end index 2 become GetChg(2, 5), which gives 4 − 1 = "3".
    /// </summary>
    private void SetRowsColumnsValues(EnumObject<BorgScale> rowXColumn1,
        EnumObject<BorgScale> rowXColumn2, bool isFatigue = true)
    {
        if (rowXColumn1 == null || rowXColumn2 == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(_originalBorgValue))
        {
            _originalBorgValue = rowXColumn1.LocalizedDescription;
        }

        // Fatigue path, reached from the row 5 setters through the default isFatigue of true.
        if (rowXColumn2 != null && isFatigue)
        {
            int startNormalized = (int)rowXColumn1.EnumElement;
            int endNormalized = (int)rowXColumn2.EnumElement;

            if (startNormalized < endNormalized)
            {
                Parameters.FatigueCHG = GetChg(startNormalized, endNormalized);
            }
            else
            {
                Parameters.FatigueCHG = GetChg(endNormalized, startNormalized);
            }

            NotifyPropertyChanged(nameof(Parameters));
        }

        // Dyspnea path, used by the row 4 setters, which pass false.
        if (rowXColumn2 != null && !isFatigue)
        {
            int startNormalized = (int)rowXColumn1.EnumElement;
            int endNormalized = (int)rowXColumn2.EnumElement;

            if (startNormalized < endNormalized)
            {
                Parameters.DyspneaCHG = GetChg(startNormalized, endNormalized);
            }
            else
            {
                Parameters.DyspneaCHG = GetChg(endNormalized, startNormalized);
            }

            NotifyPropertyChanged(nameof(Parameters));
        }
    }

    /// <summary>
    /// Builds an unsaved session for the current patient, dated DateTime.MinValue, holding one
    /// trial dated now with zero duration and zero analysis time. Its Id is never assigned here, so
    /// IsEditableSession stays false and SaveNotes and SaveConditions skip it.
    /// </summary>
    private static SessionOxi GetToDaySession()
    {
        SessionOxi session = new SessionOxi
        {
            PatientId = SelectedPatientUtility.CurrentSelectedPatient?.Id,
            Patient = SelectedPatientUtility.CurrentSelectedPatient,
            DateAndTime = DateTime.MinValue,
            SessionType = SessionType.Oximetry
        };

        TrialOxi trial = new TrialOxi
        {
            DateAndTime = DateTime.Now,
            Duration = new TimeSpan(0),
            AnalysisTime = new TimeSpan(0),
            Session = session
        };

        session.Trials.Add(trial);

        return session;
    }

    /// <summary>
    /// Sets IsEditableSession and, unless a load is already running, holds IsListLoading for the
    /// duration. It copies the current Notes and Conditions onto the outgoing model in memory, then
    /// switches the field. Only after the switch do LoadParameterList and the Notes and Conditions
    /// setters run; they read CurrentSession, so any other order would load or overwrite the
    /// outgoing session's data.
    /// </summary>
    private void SessionChange(OxiSessionViewModel newSession)
    {
        if (newSession == null)
        {
            return;
        }

        IsEditableSession = newSession.Model.Id > 0;

        bool isListLoadingWhenThebeginnigOfTheMethod = IsListLoading;

        if (!isListLoadingWhenThebeginnigOfTheMethod)
        {
            IsListLoading = true;
        }

        if (currentSession?.Model != null)
        {
            currentSession.Model.MedicalReport = Notes;
            currentSession.Model.TestConditions = Conditions;
        }

        currentSession = newSession;

        LoadParameterList();

        Notes = currentSession.Model.MedicalReport;
        Conditions = currentSession.Model.TestConditions;

        OnChangeSelection?.Invoke();

        if (!isListLoadingWhenThebeginnigOfTheMethod)
        {
            IsListLoading = false;
        }
    }

    /// <summary>
    /// Only sessions with an Id above zero are written, and a new unit of work is resolved and
    /// disposed per call. Notes for the placeholder session stay only in memory.
    /// </summary>
    private async Task SaveNotes()
    {
        if (CurrentSession?.Model?.Id > 0)
        {
            using (IOximetryUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>())
            {
                await unitOfWork.SaveNotes(CurrentSession.Model.Id, Notes);
            }
        }
    }

    private async Task SaveConditions()
    {
        if (CurrentSession?.Model?.Id > 0)
        {
            using (IOximetryUnitOfWork unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>())
            {
                await unitOfWork.SaveConditions(CurrentSession.Model.Id, Conditions);
            }
        }
    }

    /// <summary>
    /// Saves one trial property by name, then copies the value onto the in-memory trial by
    /// reflection. nameof(TrialSubType) in SaveApplySpecificAnalysis gives "TrialSubType", and
    /// Distance_Changed passes "Distance". A name TrialOxi lacks still reaches the database call,
    /// but the in-memory copy is skipped. It does nothing when the session has no trial.
    /// </summary>
    internal async Task SaveTrialOxiProperty(object value, string property)
    {
        TrialOxi currentTrialOxi = CurrentSession.Model.TrialOxi;

        if (currentTrialOxi == null)
        {
            return;
        }

        using (IOximetryUnitOfWork oximetryService =
               DrataRaDependencyInjector.Instance.Resolve<IOximetryUnitOfWork>())
        {
            await oximetryService.SavePropertyTrial(currentTrialOxi.Id, value, property);
        }

        currentTrialOxi.GetType().GetProperty(property)?.SetValue(currentTrialOxi, value);
    }

    /// <summary>
    /// Returns early when the session has no trial. Otherwise it clears the subtype flags and
    /// legends and selects the graph tab. The generic analysis runs for every subtype; the 6MWT,
    /// sleep and Holter branches then run their own loader and return. Activity stays visible for
    /// those three and is hidden only for the remaining subtypes. Sleep and Holter both show the
    /// sleep legend.
    /// </summary>
    private void LoadParameterList()
    {
        // recupera il trial OXI 
        TrialOxi trial = CurrentSession.Model.TrialOxi;

        if (trial == null)
        {
            return;
        }

        // disabilita la visibilità della legenda MPH e controlla subito dopo se siamo sul 6MWT
        IsLegend6MWTVisible = IsLegendSleepVisible = false;
        IsSleep = Is6WT = IsHolter = false;
        IsActivityVisible = true;
        IsSelectedGraphButton = true;
        IsSelectedSleepButton = IsSelected6MWTButton = IsSelectedAnalyticsButton = IsSelectedHolterButton = false;

        if (trial.TrialSubType == TrialSubTypeCode.Oxi6MWT)
        {
            LoadParameterDefault(trial);
            LoadParameter6WT(trial);
            Is6WT = true;
            IsLegend6MWTVisible = true;
            return;
        }

        if (trial.TrialSubType == TrialSubTypeCode.OxiSleep)
        {
            IsSleep = true;
            IsLegendSleepVisible = true;
            LoadParameterDefault(trial);
            LoadParameterSleep(trial);
            return;
        }

        if (trial.TrialSubType == TrialSubTypeCode.OxiHolter)
        {
            IsHolter = true;
            IsLegendSleepVisible = true;
            LoadParameterDefault(trial);
            LoadParameterHolter(trial);
            return;
        }

        IsActivityVisible = false;

        LoadParameterDefault(trial);
    }

    /// <summary>
    /// With curve points, it clears the trial's parameters, runs the generic analysis, and formats
    /// each value. Each Perc field is the percentage text followed by its time text in parentheses.
    /// Without curve points, every field gets NullStringValue.
    /// </summary>
    private void LoadParameterDefault(TrialOxi trial)
    {
        if (trial.CurvePoints.Any())
        {
            trial.Parameters.Clear();
            // The analysis result replaces the local variable, so the reads below use the returned
            // trial, while the Clear above acted on the passed-in one.
            trial = new GenericOximetry().GenericOximetryAnalysis(trial);

            Parameters.BaselineSpO2Value = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_BASE);
            Parameters.AvgSpO2Value = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_SPO2AVG);
            Parameters.MinSpO2Value = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_SPO2MIN);
            Parameters.MaxSpO2Value = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_SPO2MAX);
            Parameters.SpO2DeltaIndex = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_DELTAINDEX);
            Parameters.SpO2_89Events = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_LOWSPO2EVENTS, 1, true);
            Parameters.SpO2T90Time = TrialUtility.GetTimeString(trial, ParameterCode.OXI_GENERIC_T90, trial.AnalysisTime);
            Parameters.SpO2T90Perc = TrialUtility.GetPercString(trial, ParameterCode.OXI_GENERIC_T90) + " (" + Parameters.SpO2T90Time + ")";
            Parameters.SpO2T89Time = TrialUtility.GetTimeString(trial, ParameterCode.OXI_GENERIC_T89, trial.AnalysisTime);
            Parameters.SpO2T89Perc = TrialUtility.GetPercString(trial, ParameterCode.OXI_GENERIC_T89) + " (" + Parameters.SpO2T89Time + ")";
            Parameters.SpO2T88Time = TrialUtility.GetTimeString(trial, ParameterCode.OXI_GENERIC_T88, trial.AnalysisTime);
            Parameters.SpO2T88Perc = TrialUtility.GetPercString(trial, ParameterCode.OXI_GENERIC_T88) + " (" + Parameters.SpO2T88Time + ")";
            Parameters.SpO2T5Time = TrialUtility.GetTimeString(trial, ParameterCode.OXI_GENERIC_T5, trial.AnalysisTime);
            Parameters.SpO2T5Perc = TrialUtility.GetPercString(trial, ParameterCode.OXI_GENERIC_T5) + " (" + Parameters.SpO2T5Time + ")";

            Parameters.StepsString = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_STEPS, 0);
            Parameters.VmuString = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_VMU, 0);

            Parameters.BaselineBpmValue = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_BASEBPM);
            Parameters.AvgBpmValue = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_HRAVG);
            Parameters.MinBpmValue = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_HRMIN);
            Parameters.MaxBpmValue = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_HRMAX);

            Parameters.BpmT40Time = TrialUtility.GetTimeString(trial, ParameterCode.OXI_GENERIC_T40, trial.AnalysisTime);
            Parameters.BpmT40Perc = TrialUtility.GetPercString(trial, ParameterCode.OXI_GENERIC_T40) + " (" + Parameters.BpmT40Time + ")";
            Parameters.BradycardiaEvents = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_BRADYCARDIAEVENTS, 0);
            // Bradycardia and tachycardia durations, like the T-time fields, are formatted against
            // the trial's AnalysisTime.
            Parameters.BradycardiaDuration = TrialUtility.GetTimeString(trial, ParameterCode.OXI_GENERIC_BRADY_TIME_SECONDS, trial.AnalysisTime);
            Parameters.TachycardiaEvents = TrialUtility.GetParameterString(trial, ParameterCode.OXI_GENERIC_TACHYCARDIAEVENTS, 0);
            Parameters.TachycardiaDuration = TrialUtility.GetTimeString(trial, ParameterCode.OXI_GENERIC_TACHY_TIME_SECONDS, trial.AnalysisTime);
            Parameters.BpmT120Time = TrialUtility.GetTimeString(trial, ParameterCode.OXI_GENERIC_T120, trial.AnalysisTime);
            Parameters.BpmT120Perc = TrialUtility.GetPercString(trial, ParameterCode.OXI_GENERIC_T120) + " (" + Parameters.BpmT120Time + ")";
        }
        else
        {
            // fault default all'assenza di punti sulla curva
            Parameters.BaselineSpO2Value = NullStringValue;
            Parameters.AvgSpO2Value = NullStringValue;
            Parameters.MinSpO2Value = NullStringValue;
            Parameters.MaxSpO2Value = NullStringValue;
            Parameters.SpO2DeltaIndex = NullStringValue;
            Parameters.SpO2_89Events = NullStringValue;
            Parameters.SpO2T90Perc = NullStringValue;
            Parameters.SpO2T90Time = NullStringValue;
            Parameters.SpO2T89Perc = NullStringValue;
            Parameters.SpO2T89Time = NullStringValue;
            Parameters.SpO2T88Perc = NullStringValue;
            Parameters.SpO2T88Time = NullStringValue;
            Parameters.SpO2T5Perc = NullStringValue;
            Parameters.SpO2T5Time = NullStringValue;

            Parameters.StepsString = NullStringValue;
            Parameters.VmuString = NullStringValue;

            Parameters.BaselineBpmValue = NullStringValue;
            Parameters.AvgBpmValue = NullStringValue;
            Parameters.MinBpmValue = NullStringValue;
            Parameters.MaxBpmValue = NullStringValue;

            Parameters.BpmT40Perc = NullStringValue;
            Parameters.BpmT40Time = NullStringValue;
            Parameters.BradycardiaEvents = NullStringValue;
            Parameters.BradycardiaDuration = NullStringValue;
            Parameters.TachycardiaEvents = NullStringValue;
            Parameters.TachycardiaDuration = NullStringValue;
            Parameters.BpmT120Perc = NullStringValue;
            Parameters.BpmT120Time = NullStringValue;
        }

        NotifyPropertyChanged(nameof(_parameters));
    }

    /// <summary>
    /// Computes the predicted walk distance for the patient, then builds the 6MWT parameters and
    /// overwrites the generic values in Parameters with walk-phase ones. It also fills the
    /// 6MWT-only fields: phase times, oxygen, start and end values, blood pressure, distances, AUC
    /// and O2 gap. Finally it loads the Borg selectors with their events suppressed.
    /// </summary>
    private void LoadParameter6WT(TrialOxi trial)
    {
        // calcola il distance parametro nella trial OXI
        WalkTestAnalysis wTA = new WalkTestAnalysis();
        wTA.WalkTestPredictedDistanceMeters(currentSession.Model.Patient, trial.DateAndTime, trial.Distance);

        // get parametri 6WT
        TrialOxi oxi6WT = wTA.Get6MwtParams(trial, trial.TimeStep_sec, trial.Session.Patient.Height, trial.Session.Patient.Weight);

        Parameters.BaselineSpO2Value = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_BASELINE_SPO2AVG);
        Parameters.AvgSpO2Value = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_WALK_SPO2AVG);
        Parameters.MinSpO2Value = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_WALK_SPO2MIN);
        Parameters.MaxSpO2Value = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_WALK_SPO2MAX);
        Parameters.SpO2DeltaIndex = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_WALK_DELTAINDEX);
        Parameters.SpO2_89Events = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_WALK_LOWSPO2EVENTS, 1, true);
        Parameters.SpO2T90Time = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_T90, oxi6WT.AnalysisTime);
        Parameters.SpO2T90Perc = TrialUtility.GetPercString(oxi6WT, ParameterCode.OXI_6WT_WALK_T90) + " (" + Parameters.SpO2T90Time + ")";
        Parameters.SpO2T89Time = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_T89, oxi6WT.AnalysisTime);
        Parameters.SpO2T89Perc = TrialUtility.GetPercString(oxi6WT, ParameterCode.OXI_6WT_WALK_T89) + " (" + Parameters.SpO2T89Time + ")";
        Parameters.SpO2T88Time = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_T88, oxi6WT.AnalysisTime);
        Parameters.SpO2T88Perc = TrialUtility.GetPercString(oxi6WT, ParameterCode.OXI_6WT_WALK_T88) + " (" + Parameters.SpO2T88Time + ")";
        Parameters.SpO2T5Time = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_T5, oxi6WT.AnalysisTime);
        Parameters.SpO2T5Perc = TrialUtility.GetPercString(oxi6WT, ParameterCode.OXI_6WT_WALK_T5) + " (" + Parameters.SpO2T5Time + ")";

        Parameters.StepsString = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_GENERIC_STEPS, 0);
        Parameters.VmuString = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_GENERIC_VMU, 0);

        Parameters.BaselineBpmValue = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_BASELINE_HRAVG);
        Parameters.AvgBpmValue = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_WALK_HRAVG);
        Parameters.MinBpmValue = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_WALK_HRMIN);
        Parameters.MaxBpmValue = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_WALK_HRMAX);

        Parameters.BpmT40Time = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_T40, oxi6WT.AnalysisTime);
        Parameters.BpmT40Perc = TrialUtility.GetPercString(oxi6WT, ParameterCode.OXI_6WT_WALK_T40) + " (" + Parameters.BpmT40Time + ")";
        // The event counts are read straight from the parameter list and formatted as whole
        // numbers; the durations below use the trial Duration instead of AnalysisTime.
        Parameters.BradycardiaEvents = oxi6WT.Parameters.FirstOrDefault(p => p.Code == ParameterCode.OXI_6WT_WALK_BRADYCARDIAEVENTS).MeasuredValue.ToString("N0");
        Parameters.BradycardiaDuration = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_BRADY_TIME_SECONDS, oxi6WT.Duration);
        Parameters.TachycardiaEvents = oxi6WT.Parameters.FirstOrDefault(p => p.Code == ParameterCode.OXI_6WT_WALK_TACHYCARDIAEVENTS).MeasuredValue.ToString("N0");
        Parameters.TachycardiaDuration = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_TACHY_TIME_SECONDS, oxi6WT.Duration);
        Parameters.BpmT120Time = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_T120, oxi6WT.AnalysisTime);
        Parameters.BpmT120Perc = TrialUtility.GetPercString(oxi6WT, ParameterCode.OXI_6WT_WALK_T120) + " (" + Parameters.BpmT120Time + ")";

        Parameters.BaselineTime = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_BASELINE_TIME, oxi6WT.AnalysisTime);
        Parameters.WalkTime = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_WALK_TIME, oxi6WT.AnalysisTime);
        Parameters.PostWalkTime = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_POSTWALK_TIME, oxi6WT.AnalysisTime);
        // The stored oxygen value is in tenths: 25 becomes 2.5, shown as "2.50".
        Parameters.Oxygen = (trial.Oxygen / 10.0).ToString("F2");
        Parameters.T2 = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_T2_TIMESEC, oxi6WT.AnalysisTime);
        Parameters.T4 = TrialUtility.GetTimeString(oxi6WT, ParameterCode.OXI_6WT_T4_TIMESEC, oxi6WT.AnalysisTime);

        Parameters.SpO2Start = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_BASELINE_SPO2AVG);
        Parameters.SpO2End = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_WALK_SPO2_END);
        Parameters.BpmStart = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_BASELINE_HRAVG);
        Parameters.BpmEnd = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_WALK_BPM_END);

        // Systolic and diastolic values are joined with a dot, so 130 and 80 display as "130.80".
        Parameters.BloodPressStart = trial.BloodPress_MAX_ini + "." + trial.BloodPress_MIN_ini;
        Parameters.BloodPressEnd = trial.BloodPress_MAX_end + "." + trial.BloodPress_MIN_end;
        Parameters.Distance = trial.Distance.ToString();
        Parameters.TheoricDistance = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_DISTANCE_PREDICTED, 1);
        // The walked distance as a share of the predicted value, to one decimal: 420 against a
        // prediction of 500 gives "84%". The next percentage uses the lower-limit prediction the
        // same way.
        Parameters.TheoricDistancePerc = Math.Round(trial.Distance * 100 / oxi6WT.Parameters.FirstOrDefault(p => p.Code == ParameterCode.OXI_6WT_DISTANCE_PREDICTED).MeasuredValue, 1) + "%";
        Parameters.TheoricDistanceMin = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN, 1);
        Parameters.TheoricDistanceMinPerc = Math.Round(trial.Distance * 100 / oxi6WT.Parameters.FirstOrDefault(p => p.Code == ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN).MeasuredValue, 1) + "%";

        Parameters.AUC = "0";

        // AUC stays "0" when the distance is zero or the AUC parameter is missing or not positive,
        // so the division below never has a zero divisor. For example, AUC 1234 over 420 gives
        // 2.938, rounded to 2.9 and shown as "2.90".
        if (trial.Distance > 0)
        {
            double euclidean = oxi6WT.Parameters.FirstOrDefault(p => p.Code == ParameterCode.OXI_6WT_AUC)?.MeasuredValue ?? 0;

            if (euclidean > 0)
            {
                Parameters.AUC = Math.Round(euclidean / trial.Distance, 1).ToString("F2");
            }
        }

        Parameters.O2Gap = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_O2GAP, 1, true);

        NotifyPropertyChanged(nameof(Parameters));

        // The flag brackets the Borg load, so the selectors update DyspneaCHG and FatigueCHG
        // without firing change events for values that are already stored.
        _sixMwtLoading = true;
        SetBorgScaleValues(trial);
        _sixMwtLoading = false;
    }

    /// <summary>
    /// Runs the sleep desaturation analysis and the sleep heart-rate analysis on the same trial,
    /// then formats their results into SleepOxiParameters. The two ODI values split by position
    /// fall back to NullStringValue when they format as "NaN". The two duration fields are
    /// formatted against AnalysisTime.
    /// </summary>
    private void LoadParameterSleep(TrialOxi trial)
    {
        TrialOxi oxiSleep = new SleepOximetry().SleepOximetryAnalisys(trial);
        TrialOxi oxiSleepHr = new SleepHr().SleepHrAnalisys(trial);

        SleepOxiParameters.NumDesatValue = TrialUtility.GetParameterString(oxiSleep, ParameterCode.OXI_SLEEP_NUMDESAT);
        SleepOxiParameters.ODIValue = TrialUtility.GetParameterString(oxiSleep, ParameterCode.OXI_SLEEP_ODI);
        SleepOxiParameters.SupinePosODIValue = TrialUtility.GetParameterString(oxiSleep, ParameterCode.OXI_SLEEP_SUPINE_ODI);
        if (SleepOxiParameters.SupinePosODIValue == "NaN")
        {
            SleepOxiParameters.SupinePosODIValue = NullStringValue;
        }

        SleepOxiParameters.NotSupinePosODIValue = TrialUtility.GetParameterString(oxiSleep, ParameterCode.OXI_SLEEP_NON_SUPINE_ODI);
        if (SleepOxiParameters.NotSupinePosODIValue == "NaN")
        {
            SleepOxiParameters.NotSupinePosODIValue = NullStringValue;
        }

        SleepOxiParameters.DurationAVGValue = TrialUtility.GetParameterString(oxiSleep, ParameterCode.OXI_SLEEP_AVGDESATLEN);
        SleepOxiParameters.PeakDesatValue = TrialUtility.GetParameterString(oxiSleep, ParameterCode.OXI_SLEEP_MAXDROP);
        SleepOxiParameters.DesatAVGValue = TrialUtility.GetParameterString(oxiSleep, ParameterCode.OXI_SLEEP_DESAT_AVG);

        SleepOxiParameters.NumPulseVarValue = TrialUtility.GetParameterString(oxiSleepHr, ParameterCode.OXI_SLEEP_HR_VAR_NUM);
        SleepOxiParameters.IndexPulseVarValue = TrialUtility.GetParameterString(oxiSleepHr, ParameterCode.OXI_SLEEP_HR_INDEX);

        SleepOxiParameters.NOD89Value = TrialUtility.GetTimeString(oxiSleep, ParameterCode.OXI_SLEEP_NOD89DURATION, trial.AnalysisTime);
        SleepOxiParameters.NOD90Value = TrialUtility.GetTimeString(oxiSleep, ParameterCode.OXI_SLEEP_NOD85DURATION, trial.AnalysisTime);

        NotifyPropertyChanged(nameof(SleepOxiParameters));
    }

    /// <summary>
    /// Works like LoadParameterSleep but uses the Holter desaturation analysis and writes fewer
    /// fields. The pulse variation count still comes from the sleep heart-rate analysis. It writes
    /// to the backing field, so the HolterOxiParameters getter must already have created the
    /// object.
    /// </summary>
    private void LoadParameterHolter(TrialOxi trial)
    {
        TrialOxi oxiHlt = new HolterOximetry().HolterOximetryAnalisys(trial);
        TrialOxi oxiSleepHr = new SleepHr().SleepHrAnalisys(trial);

        _holterOxiParameters.NumDesatValue = TrialUtility.GetParameterString(oxiHlt, ParameterCode.OXI_SLEEP_NUMDESAT);
        _holterOxiParameters.DurationAVGValue = TrialUtility.GetParameterString(oxiHlt, ParameterCode.OXI_SLEEP_AVGDESATLEN);
        _holterOxiParameters.PeakDesatValue = TrialUtility.GetParameterString(oxiHlt, ParameterCode.OXI_SLEEP_MAXDROP);
        _holterOxiParameters.DesatAVGValue = TrialUtility.GetParameterString(oxiHlt, ParameterCode.OXI_SLEEP_DESAT_AVG);
        _holterOxiParameters.NumPulseVarValue = TrialUtility.GetParameterString(oxiSleepHr, ParameterCode.OXI_SLEEP_HR_VAR_NUM);

        _holterOxiParameters.NOD89Value = TrialUtility.GetTimeString(oxiHlt, ParameterCode.OXI_SLEEP_NOD89DURATION, trial.AnalysisTime);

        _holterOxiParameters.NOD90Value = TrialUtility.GetTimeString(oxiHlt, ParameterCode.OXI_SLEEP_NOD85DURATION, trial.AnalysisTime);

        NotifyPropertyChanged(nameof(_holterOxiParameters));
    }

    /// <summary>
    /// Maps a Borg index to a score (0 to 0, 1 to 0.5, n to n − 1) and returns end minus start as
    /// text. It returns "0" when end is below start or the difference exceeds 11. For example, (1,
    /// 4) gives 3 − 0.5 = "2.5". The float is formatted with the current culture, so the separator
    /// may be a comma.
    /// </summary>
    private static string GetChg(int start, int end)
    {
        string chg = "0";

        if (end - start >= 0 && end - start <= 11)
        {
            float startValue = start switch
            {
                0 => 0,
                1 => (float)0.5,
                _ => start - 1
            };

            float endValue = end switch
            {
                0 => 0,
                1 => (float)0.5,
                _ => end - 1
            };

            endValue -= startValue;
            chg = endValue.ToString();
        }

        return chg;
    }

    /// <summary>
    /// Stored Borg values are in tenths. Each is scaled, 0.5 is moved to index 1, any other
    /// non-zero value is shifted up by one, and the result is cut to an integer. For example, 30
    /// becomes 3.0, then index 4; 25 becomes 2.5, then 3.5, then index 3. Each index is looked up
    /// in BorgScaleList, and First throws if the list lacks that element.
    /// </summary>
    private void SetBorgScaleValues(TrialOxi trial)
    {
        double dyspneaStart = trial.DyspneaStart * 0.1;
        double dyspneaEnd = trial.DyspneaEnd * 0.1;
        double fatigueStart = trial.FatigueStart * 0.1;
        double fatigueEnd = trial.FatigueEnd * 0.1;

        // Null -> Nothing, 0.5 -> Very Very Mild, x -> x - 1.
        if (dyspneaStart == 0.5)
        {
            dyspneaStart = 1;
        }
        else if (dyspneaStart != 0)
        {
            dyspneaStart++;
        }

        var normalized = (BorgScale)(int)dyspneaStart;
        var normalizedResult = new EnumObject<BorgScale>(normalized);

        // Assigning through the public setter makes the CHG values recompute once both row 4
        // values are set.
        Row4Column1Value = EnumsLists.BorgScaleList.First(element => element.EnumElement == normalizedResult.EnumElement);

        if (dyspneaEnd == 0.5)
        {
            dyspneaEnd = 1;
        }
        else if (dyspneaEnd != 0)
        {
            dyspneaEnd++;
        }

        normalized = (BorgScale)(int)dyspneaEnd;
        normalizedResult = new EnumObject<BorgScale>(normalized);

        Row4Column2Value = EnumsLists.BorgScaleList.First(element => element.EnumElement == normalizedResult.EnumElement);

        if (fatigueStart == 0.5)
        {
            fatigueStart = 1;
        }
        else if (fatigueStart != 0)
        {
            fatigueStart++;
        }

        normalized = (BorgScale)(int)fatigueStart;
        normalizedResult = new EnumObject<BorgScale>(normalized);

        Row5Column1Value = EnumsLists.BorgScaleList.First(element => element.EnumElement == normalizedResult.EnumElement);

        if (fatigueEnd == 0.5)
        {
            fatigueEnd = 1;
        }
        else if (fatigueEnd != 0)
        {
            fatigueEnd++;
        }

        normalized = (BorgScale)(int)fatigueEnd;
        normalizedResult = new EnumObject<BorgScale>(normalized);

        Row5Column2Value = EnumsLists.BorgScaleList.First(element => element.EnumElement == normalizedResult.EnumElement);
    }

    /// <summary>
    /// Writes the new distance onto the in-memory trial and recomputes the 6MWT parameters. It
    /// refreshes AUC, both distance percentages and the O2 gap, then saves Distance to the
    /// database. The percentages follow the loader's arithmetic, but AUC uses the default ToString
    /// here (2.9, not "2.90"). It is async void, so callers cannot await the save.
    /// </summary>
    internal async void Distance_Changed(int distance)
    {
        // recupera il trial OXI e setta a forza la distanza in quell'oggetto
        TrialOxi trial = CurrentSession.Model.TrialOxi;
        trial.Distance = distance;

        // ricalcola i parametri sanguigni nel metodo sottostante, ma sullo stesso oggetto trial
        WalkTestAnalysis wTA = new WalkTestAnalysis();
        wTA.WalkTestPredictedDistanceMeters(currentSession.Model.Patient, trial.DateAndTime, trial.Distance);

        // get parametri 6WT
        TrialOxi oxi6WT = wTA.Get6MwtParams(trial, trial.TimeStep_sec, trial.Session.Patient.Height, trial.Session.Patient.Weight);

        // Repartizzazione parametri da mostrare nei box 6WT
        _parameters.AUC = "0";

        // A zero distance leaves AUC at "0" and keeps the division below from having a zero
        // divisor.
        if (distance > 0)
        {
            double euclidean = oxi6WT.Parameters.FirstOrDefault(p => p.Code == ParameterCode.OXI_6WT_AUC).MeasuredValue;

            if (euclidean > 0)
            {
                _parameters.AUC = Math.Round(euclidean / distance, 1).ToString();
            }
        }

        _parameters.TheoricDistancePerc = Math.Round(distance * 100 / oxi6WT.Parameters.FirstOrDefault(p => p.Code == ParameterCode.OXI_6WT_DISTANCE_PREDICTED).MeasuredValue, 1) + "%";
        _parameters.TheoricDistanceMinPerc = Math.Round(distance * 100 / oxi6WT.Parameters.FirstOrDefault(p => p.Code == ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN).MeasuredValue, 1) + "%";
        _parameters.O2Gap = TrialUtility.GetParameterString(oxi6WT, ParameterCode.OXI_6WT_O2GAP, 1);

        NotifyPropertyChanged(nameof(_parameters));

        // salva l'attributo nel database
        await SaveTrialOxiProperty(trial.Distance, nameof(TrialOxi.Distance));
    }

    /// <summary>
    /// Each call flips the estimated-distance note between the fixed text and an empty string, then
    /// notifies.
    /// </summary>
    internal void ShowHideTextDistanceCalculated()
    {
        if (string.IsNullOrEmpty(_parameters.DistanceCalcolated))
        {
            _parameters.DistanceCalcolated = "(* distanza stimata)";
        }
        else
        {
            _parameters.DistanceCalcolated = "";
        }

        NotifyPropertyChanged(nameof(_parameters));
    }

    /// <summary>
    /// Looks in the application folder for DefParamOss_ plus the current language's three-letter
    /// ISO name plus .pdf, for example DefParamOss_ita.pdf for Italian. If that file is missing, it
    /// tries DefParamOss_ENG.pdf, and if neither exists it shows a localized error message.
    /// </summary>
    private static void ShowDefParameterDocument()
    {
        string prefix = CultureConfiguration.CurrentChosenLanguage.ThreeLetterISOLanguageName;
        string filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefParamOss_" + prefix + ".pdf");

        void OpenManual()
        {
            // Explorer receives the path in quotes, so a base directory containing spaces stays a
            // single argument and the file opens with its associated viewer.
            new Process
            {
                StartInfo = { FileName = "explorer", Arguments = "\"" + filename + "\"" }
            }.Start();
        }

        if (File.Exists(filename))
        {
            OpenManual();
            return;
        }

        filename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DefParamOss_ENG.pdf");

        if (File.Exists(filename))
        {
            OpenManual();
            return;
        }

        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources2.OSSParametersFileNotFound);
    }
}
