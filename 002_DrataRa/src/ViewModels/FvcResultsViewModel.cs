/*
 * Exposes the FVC results screen's use-predicted-area option. The getter reads the stored user
 * setting once and caches it. The setter stores the new value, then saves it and makes the charts
 * redraw by raising chart events around the save.
 */
using System;
using System.Threading.Tasks;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Helpers.Services;

namespace DrataRa.ViewModels;

public class FvcResultsViewModel : BaseSpirometryResultsViewModel
{
    private bool? isUsePredictedAreaChecked;

    public bool IsUsePredictedAreaChecked
    {
        // The setting service is only queried while the field is still null; the result is
        // assigned to the field, so later reads return the cached value.
        get => isUsePredictedAreaChecked.HasValue ? isUsePredictedAreaChecked.Value : (bool)(isUsePredictedAreaChecked = UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.Use_Predicted_Area, false));
        set
        {
            // A set that arrives while IsLoading is true is dropped entirely, so neither the field
            // nor the saved setting changes.
            if (IsLoading)
            {
                return;
            }

            IsLoading = true;
            ChangeProperty(ref isUsePredictedAreaChecked, value);

            UpdateSettingAndCharts(value);

            IsLoading = false;
        }
    }

    public FvcResultsViewModel(SessionSpiro session) : base(session, TrialTypeCode.FVC)
    {

    }

    /// <summary>
    /// async void, so the setter does not wait for it and clears IsLoading as soon as the first
    /// await yields. The fixed pauses only order the off, save, refresh and on steps in time.
    /// </summary>
    private async void UpdateSettingAndCharts(bool settingValue)
    {
        // Turn off charts update
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ChartDataUpdateStateChanged, true);

        // Save new setting value on database
        await SettingService.UpdateSettingAsyncTask(SyviVia.Enums.SettingKey.Use_Predicted_Area, false, settingValue);

        // Wait to ensure that database saving is complete
        await Task.Delay(200);

        // Update charts
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ChartDataUpdate, (object)null);

        // Wait for update to be completed
        await Task.Delay(50);

        // Turn charts update back on
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ChartDataUpdateStateChanged, false);
    }
}
