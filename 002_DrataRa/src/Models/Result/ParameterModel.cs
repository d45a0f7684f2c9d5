/*
 * Backs one displayed parameter value of a trial: code, measured and formatted values, and best
 * and disabled flags. Each of the four commands only publishes a DesertEvent through
 * AppEventsNotificationCenter with TrialId as payload and ignores its command parameter, leaving
 * the work to subscribers. The empty subclasses serve as distinct types for each result column.
 */
using SyviVia.Enums;
using BradeRio;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Interfaces;
using DrataRa.Properties;
using DrataRa.ViewModels;

namespace DrataRa.Models.Result;

public class ParameterModel : DesertViewModel, IParameterModel
{
    public ParameterModel()
    {
        this.BestStarCommand = new RelayCommand(BestStarChanged);
        this.EnabledChangedCommand = new RelayCommand(EnabledChanged);
        this.DeleteCommand = new RelayCommand(DeleteTrial);
        this.GetRawDataCommand = new RelayCommand(GetRawData);
    }

    public ParameterCode Code { get; set; }

    public int TrialId { get; set; }

    public double MeasuredValue { get; set; }

    public string Value { get; set; }

    public bool IsBest { get; set; }

    public bool IsInternalUsage
    {
        get
        {
            // Computed once per instance: the stored email is lower-cased and tested for the
            // domain in the literal, and later changes to the setting are not picked up.
            if (!_isInternalUsage.HasValue)
            {
                var email = Helpers.Services.SettingService.GetString(SettingKey.Spirometry_User_Email, false);
                _isInternalUsage = email.ToLower().Contains("@company.example");
            }

            return _isInternalUsage.Value;
        }
    }

    /// <summary>
    /// Menu header flips with Disabled, offering the opposite action: Enable when disabled, Disable
    /// otherwise.
    /// </summary>
    public string EnableDisableHeader => Disabled ? AppResources.Enable : AppResources.Disable;

    public bool Disabled { get; set; }

    public RelayCommand BestStarCommand { get; }
    public RelayCommand EnabledChangedCommand { get; }
    public RelayCommand DeleteCommand { get; }
    public RelayCommand GetRawDataCommand { get; }

    private bool? _isInternalUsage;

    private void BestStarChanged(object parameter) => AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
            DesertEvent.BestStarCheckBoxStateChanged, obj: this.TrialId);

    private void EnabledChanged(object parameter) => AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
            DesertEvent.EnableChanged, obj: this.TrialId);

    private void DeleteTrial(object obj) => AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
            DesertEvent.DeleteTrialClicked, obj: this.TrialId);

    private void GetRawData(object obj) => AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
            DesertEvent.GetRawData, obj: this.TrialId);
}
