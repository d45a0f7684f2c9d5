/*
 * Drives a banner that shows the platinum days-left text and a click prompt, refreshed every three
 * hours by a dispatcher timer. Each tick re-checks platinum expiration and recomputes the text,
 * prompt and visibility, and the text fields stay empty until UpdateBanner first runs. The most
 * recently constructed instance is exposed through a static property.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace DrataRa.ViewModels;
class BannerViewModel : DesertViewModel
{
    private DispatcherTimer dispatcherTimer;
    public static BannerViewModel CurrentInstance { get; private set; }

    public BannerViewModel()
    {
        CurrentInstance = this;
        // InitializeAsync awaits nothing, so it runs to completion inside the constructor.
        InitializeAsync();
    }

    private async void InitializeAsync()
    {
        // The timer is bound to the dispatcher of the constructing thread, so its ticks arrive on
        // that thread.
        dispatcherTimer = new DispatcherTimer();
        dispatcherTimer.Tick += CallUpdateBanner;
        dispatcherTimer.Interval = TimeSpan.FromHours(3);
        dispatcherTimer.Start();

        if (IsValneviaSpiroNetUser)
        {
            PlatinumActivationVisibility = Visibility.Hidden;
        }
    }

    private string _bannerText = string.Empty;
    public string BannerText
    {
        get => _bannerText;
        set => ChangeProperty(ref _bannerText, value);
    }

    private string _clickText = string.Empty;
    public string ClickText
    {
        get => _clickText;
        set => ChangeProperty(ref _clickText, value);
    }

    private bool _isBannerVisible;
    public bool IsBannerVisible
    {
        get
        {
            // A disabled platinum option hides the banner whatever value was last stored.
            if (Services.VersionUtility.IsPlatinumOptionDisabled)
            {
                return false;
            }

            return _isBannerVisible;
        }
        set => ChangeProperty(ref _isBannerVisible, value);
    }
    
    private Visibility _platinumActivationVisibility;
    public Visibility PlatinumActivationVisibility
    {
        get => _platinumActivationVisibility;
        set => ChangeProperty(ref _platinumActivationVisibility, value);
    }
    
    public bool IsValneviaSpiroNetUser => Services.VersionUtility.IsNetVersion;

    

    private DateTime _platinumExpiration;
    public DateTime PlatinumExpiration
    {
        get => _platinumExpiration;
        set => ChangeProperty(ref _platinumExpiration, value);
    }
   
    public SimpleCommand ShowPlatinumActivation =>  new(() => Services.VersionUtility.ShowPlatinumActivationWindow());

    private async void CallUpdateBanner(object sender, EventArgs e)
    {
        // Invoke runs the lambda on the UI thread and hands back its Task, which is then awaited.
        await Application.Current.Dispatcher.Invoke(async () =>
        {
            await UpdateBanner(true);
        });
    }

    public async Task UpdateBanner(bool checkingPlatinumStatus)
    {
        if (checkingPlatinumStatus)
        {
            Services.VersionUtility.CheckPlatinumExpiration(false);            
        }

        BannerText = Services.VersionUtility.DaysLeftText;
        ClickText = Services.VersionUtility.IsPlatinumVersion ? Properties.AppResources4.ClickHereRenew : Properties.AppResources4.ClickHere;

        // The banner shows within 90 days of expiry: DaysLeft 30 shows it and 120 hides it.
        IsBannerVisible = Services.VersionUtility.DaysLeft <= 90;
    }
}
