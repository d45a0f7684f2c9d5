/*
 * Provides an advertisement window's HTML and a countdown that keeps the window from closing. The
 * HTML comes from a raw string, a given file, or a default file picked by user type, with locale
 * and days-left placeholders filled in. Any read failure gives a minimal blank page instead. A
 * System.Timers.Timer ticks once a second, lowering the remaining seconds and showing the count on
 * both button labels. WindowCanBeClosed reports whether that count has reached zero.
 */
using System;
using System.IO;
using System.Threading;
using System.Timers;
using SyviVia.Enums;
using ValneviaUtilities;
using Timer = System.Timers.Timer;
using DrataRa.Enums;
using DrataRa.Helpers;
using DrataRa.Helpers.Services;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.ViewModels.Advertisement
{
    internal class AdvertisementViewModel : DesertViewModel
    {
        #region Fields

        private string _htmlContent = string.Empty;
        private string _labelButtonContinue = AppResources4.Continue;
        private string _labelSubscribeNow = AppResources4.SubscribeNow;
        /// <summary>
        /// Seconds before the window may close; zero means it can close now.
        /// </summary>
        private int _missingSeconds;
        private Timer _timer;
        private bool _wantsToOpenPlatinumWindow;
        private bool _isBuyingPlatinum;

        #endregion

        #region Properties

        public string HtmlContent
        {
            get => _htmlContent;
            set => ChangeProperty(ref _htmlContent, value);
        }

        public string LabelButtonContinue
        {
            get => _labelButtonContinue;
            set => ChangeProperty(ref _labelButtonContinue, value);
        }

        public bool IsBuyingPlatinum
        {
            get => _isBuyingPlatinum;
            set => ChangeProperty(ref _isBuyingPlatinum, value);
        }

        public string LabelSubscribeNow
        {
            get => _labelSubscribeNow;
            set => ChangeProperty(ref _labelSubscribeNow, value);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// No timer is created here, so _missingSeconds stays 0 and the window can close at once.
        /// </summary>
        public AdvertisementViewModel()
        {
            IsBuyingPlatinum = true;
            this.LoadAdvertisement(AdvertisementUserType.Free);
        }

        public AdvertisementViewModel(AdvertisementUserType advertisementUserType, int seconds, string pathOrHtml = null, bool isFile = true)
        {
            if (seconds > 0)
            {
                LabelButtonContinue = AppResources4.Continue + "... " + seconds;
                LabelSubscribeNow = AppResources4.SubscribeNow + "... " + seconds;
                // The interval given to the constructor is replaced by 1000 right away, so ticks
                // come every second. With seconds = 5 the labels show 5, then 4 … 0 on the first
                // five ticks, and the sixth tick stops the timer.
                _timer = new Timer(
                    seconds * 1000);
                _timer.Interval = 1000;
                _missingSeconds = seconds;
                _timer.Elapsed += OnTimedEvent;
                _timer.AutoReset = true;
                _timer.Enabled = true;
            }
            else
            {
                _missingSeconds = 0;
            }

            // A raw HTML string is used as given, without placeholder replacement. A null value
            // falls through to the default file even when isFile is false.
            if (pathOrHtml is not null && isFile == false)
            {
                HtmlContent = pathOrHtml;
            }
            else if (isFile && pathOrHtml is not null)
            {
                LoadAdvertisement(advertisementUserType, pathOrHtml);
            }
            else
            {
                LoadAdvertisement(advertisementUserType);
            }
        }

        #endregion Constructor

        #region Methods Public

        public bool WindowCanBeClosed()
        {
            return _missingSeconds <= 0;
        }

        /// <summary>
        /// Makes WindowCanBeClosed true at once; a running timer stops, disposes and restores the
        /// plain labels on its next tick.
        /// </summary>
        public void ResetCountDown()
        {
            _missingSeconds = 0;
        }

        #endregion

        #region Methods Private

        private void LoadAdvertisement(AdvertisementUserType advertisementUserType, string filePath = null)
        {
            try
            {
                // Content from an explicit file is returned untranslated, so its placeholders stay
                // as they are.
                if (string.IsNullOrEmpty(filePath) == false && File.Exists(filePath))
                {
                    HtmlContent = File.ReadAllText(filePath);
                    return;
                }

                // Free users get default.html and every other type gets renewing_soon.html, which
                // falls back to default.html when missing.
                var htmlFileName = advertisementUserType == AdvertisementUserType.Free 
                                       ? "default.html": "renewing_soon.html";
                var htmlPath = Path.Combine(ValneviaFilePaths.ValneviaSpiroAdvertisementsDirectory, htmlFileName);

                if (File.Exists(htmlPath) == false && advertisementUserType != AdvertisementUserType.Free)
                {
                    htmlPath = Path.Combine(ValneviaFilePaths.ValneviaSpiroAdvertisementsDirectory, "default.html");
                }
                
                if (File.Exists(htmlPath))
                {
                    HtmlContent = TranslateHtmlContent(File.ReadAllText(htmlPath));
                }
                else
                {
                    HtmlContent = TranslateHtmlContent("<html><head><style>html, body { overflow: hidden; }</style></head></html>");
                }
            }
            catch
            {
                HtmlContent = TranslateHtmlContent("<html><head><style>html, body { overflow: hidden; }</style></head></html>");
            }
        }

        private string TranslateHtmlContent(string htmlBeforeTranslation)
        {
            var chosenLangauge = CultureConfiguration.CurrentChosenLanguage.ToString();
            // The language is inserted wrapped in single quotes, so the placeholder turns into a
            // quoted literal in the page.
            var translatedHtmlPath = htmlBeforeTranslation.Replace("{{localeVar}}", $"'{chosenLangauge}'");

            if (translatedHtmlPath.Contains("{{daysLeft}}"))
            {
                // DaysLeft is only read when the page uses the placeholder, and it is written with
                // no decimals.
                var daysLeft = VersionUtility.DaysLeft;
                
                translatedHtmlPath = translatedHtmlPath.Replace("{{daysLeft}}", daysLeft.ToString("0"));
            }

            return translatedHtmlPath;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so these label changes are
        /// raised off the UI thread.
        /// </summary>
        private void OnTimedEvent(Object sender, ElapsedEventArgs e)
        {
            if (_missingSeconds > 0)
            {
                _missingSeconds--;
                LabelButtonContinue = AppResources4.Continue + "... " + _missingSeconds;
                LabelSubscribeNow = AppResources4.SubscribeNow + "... " + _missingSeconds;
                return;
            }

            // Reached on the tick after the count hits zero, or after ResetCountDown.
            _timer.Stop();
            _timer.Dispose();
            _missingSeconds = 0;
            LabelButtonContinue = AppResources4.Continue;
            LabelSubscribeNow = AppResources4.SubscribeNow;
        }


        #endregion Methods Private
    }
}
