/*
 * Adds two display toggles to the base parameter customizer, predicted and percent-predicted. They
 * are stored inverted under LLN and Z-score setting keys. OnParameterCreation loads them from user
 * settings or defaults, and SaveParameterSettings writes them after the base parameters.
 */
using System.Threading.Tasks;
using SyviVia.Enums;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers.Services;

namespace DrataRa.ViewModels;

public abstract class SpirometryTableCustomizerViewModel : BaseParametersCustomizerViewModel
{
    private bool _isPredictedSelected;
    private bool _isPercPredictedSelected;

    public abstract TrialTypeCode TrialType { get; }
    /// <summary>
    /// Both flags are fixed at true for every instance.
    /// </summary>
    public bool IsParametersCustomizationEnabled { get; } = true;
    public bool IsConfirmEnabled { get; } = true;

    public SpirometryTableCustomizerViewModel(TrialTypeCode trialType, Session session) : base(trialType, session)
    {
    }

    public bool IsPredictedSelected
    {
        get => _isPredictedSelected;
        // UsingDefaultSettings is cleared on every assignment, even when the value does not
        // change, including assignments made while loading in OnParameterCreation.
        set
        {
            ChangeProperty(ref _isPredictedSelected, value);
            UsingDefaultSettings = false;
        }
    }

    public bool IsPercPredictedSelected
    {
        get => _isPercPredictedSelected;
        set
        {
            ChangeProperty(ref _isPercPredictedSelected, value);
            UsingDefaultSettings = false;
        }
    }

    private SettingKey ViewLlnSettingKey => ParameterTableEnum.GetViewLlnSettingKey();

    private SettingKey ViewZScoreSettingKey => ParameterTableEnum.GetViewZScoreSettingKey();

    public override void OnViewUnloaded()
    {
        base.OnViewUnloaded();
        // Runs after the base cleanup so this view model stops receiving events once its view is
        // gone.
        UnsubscribeFromEvents();
    }
    protected override async Task SaveParameterSettings()
    {
        await base.SaveParameterSettings();
        // Values are stored negated: IsPredictedSelected true is saved as false under the LLN key.
        // OnParameterCreation negates them again on load, so the two must stay in step.
        await SettingService.UpdateSettingAsyncTask(ViewLlnSettingKey, false, !IsPredictedSelected);
        await SettingService.UpdateSettingAsyncTask(ViewZScoreSettingKey, false, !IsPercPredictedSelected);

    }

    protected override void OnParameterCreation(bool isDefault)
    {
        // Defaults turn both columns on; otherwise the stored flags are read and negated, matching
        // the inversion used when saving.
        if (isDefault)
        {
            IsPredictedSelected = true;
            IsPercPredictedSelected = true;
            return;
        }
        IsPredictedSelected = !UserService.Instance.GetBooleanSetting(ViewLlnSettingKey);
        IsPercPredictedSelected = !UserService.Instance.GetBooleanSetting(ViewZScoreSettingKey);
    }

}
