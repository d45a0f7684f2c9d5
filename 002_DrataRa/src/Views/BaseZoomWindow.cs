/*
 * Base window for zoomed chart views. When it loads, it grows in proportion to how wide the main
 * window is compared with its design width, or fits the screen if growing would overflow. It also
 * disables the main window and subscribes to application closing so it closes with the app. On
 * closing it unsubscribes and re-enables the main window. Derived windows call
 * ChartZoomUserControlLoaded to configure a chart and hand it a colour map for each trial index.
 */
using System.Collections.Generic;
using System.Windows;
using RenraLio;
using RenraLio.Interfaces;
using JalbeRo.Services;
using BradeRio;
using ValneviaUtilities;
using ValneviaUtilities.Visual;
using DrataRa.Helpers.Services;
using DrataRa.Views;
using Colors = System.Windows.Media.Colors;
using Window = System.Windows.Window;
using SyviVia.Enums;
using System;
using System.Linq;

namespace DrataRa.Views
{
    public class BaseZoomWindow : Window
    {
        /// <summary>
        /// Keys 0 and 1 are gray and keys 2 to 9 are the eight curve colours. GetColorDictionary
        /// wraps any index past 9 back into the 2 to 9 range.
        /// </summary>
        protected Dictionary<int, ColorWrapper> colors = new Dictionary<int, ColorWrapper>{
            { 0, new ColorWrapper(Colors.Gray) },
            { 1, new ColorWrapper(Colors.Gray) },
            { 2, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor1")) },
            { 3, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor2")) },
            { 4, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor3")) },
            { 5, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor4")) },
            { 6, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor5")) },
            { 7, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor6")) },
            { 8, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor7")) },
            { 9, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor8")) },
        };

        public BaseZoomWindow(bool disableWindow = true)
        {
            Loaded += (a, b) =>
            {
                // Example: if the main window is 1.5 times the design width, an 800x600 zoom
                // window becomes 1200x900, unless that exceeds the primary screen, in which case
                // it is fitted to the screen instead.
                if (MainWindow.Instance.Width > ViewConstants.WINDOW_WIDTH)
                {
                    var ratio = MainWindow.Instance.ActualWidth / ViewConstants.WINDOW_WIDTH;
                    if (Width * ratio > SystemParameters.PrimaryScreenWidth || Height * ratio > SystemParameters.PrimaryScreenHeight)
                    {
                        MaximizeZoomWindow();
                    }
                    else
                    {
                        Width *= ratio;

                        Height *= ratio;
                    }
                }

                // The constructor's disableWindow argument decides whether the main window is
                // blocked while the zoom window is open.
                MainWindow.Instance.DisableMainWindow(disableWindow);

                // Passing true subscribes the handler; the Closing handler passes false to remove
                // it again.
                ApplicationNotificationCenter.SubscribeOnApplicationClosing(OnApplicationClosing, true);
            };

            Closing += (a, b) =>
            {
                ApplicationNotificationCenter.SubscribeOnApplicationClosing(OnApplicationClosing, false);

                MainWindow.Instance.DisableMainWindow(false);
            };
        }

        protected void ChartZoomUserControlLoaded(SessionSpiro session, IChart chart, ChartType chartType)
        {
            ChartConfiguration chartConfiguration = new ChartConfiguration() { ChartType = chartType };
            // The predicted-area setting applies only to the FVC flow-volume chart.
            if (chartType == ChartType.FVC_FlowVolume)
            {
                chartConfiguration.ShowPredictedArea = SettingService.GetBoolean(SettingKey.Use_Predicted_Area);
            }
            chart.Initialize(chartConfiguration);
            Dictionary<int, ColorWrapper> colorDictionary = null;
            // The broncho-challenge FEV1 fall chart gets a null colour map.
            if (chartType != ChartType.Broncho_Challenge_Fev1_Fall)
            {
                colorDictionary = GetColorDictionary(session, chartType.GetTrialType());
            }
            chart.GenerateService(session, colorDictionary);
        }

        /// <summary>
        /// Builds keys 0 to length-1 plus one gray key at length. The base length is 3 if any trial
        /// is Post or BRCH, else 2. A broncho session adds its Post and BRCH trials; otherwise it
        /// adds trials whose PrePostTrial numeric value is 1 when Post/BRCH trials exist, or 0 when
        /// none do. Example: no Post/BRCH trials and three trials with value 0 give length 5, so
        /// keys 0 to 4 come from colors and key 5 is gray.
        /// </summary>
        private Dictionary<int, ColorWrapper> GetColorDictionary(SessionSpiro session, TrialTypeCode trialTypeCode)
        {
            Dictionary<int, ColorWrapper> colorDictionary = new Dictionary<int, ColorWrapper>();

            var trials = session.GetEnabledAndUndeletedTrials(trialTypeCode);
            bool isPostOrBroncoChall = trials.Any(t => t.PrePostTrial == PrePostTrialCode.Post) || trials.Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);

            int length = isPostOrBroncoChall ? 3 : 2;
            int prePostTrialsCount = 0;
            if (session.IsBronchoChall(trialTypeCode))
            {
                prePostTrialsCount = trials.Count(t => t.PrePostTrial == PrePostTrialCode.BRCH || t.PrePostTrial == PrePostTrialCode.Post);
            }
            else
            {
                prePostTrialsCount = trials.Count(t => (int)t.PrePostTrial == (isPostOrBroncoChall ? 1 : 0));
            }

            length += prePostTrialsCount;

            for (int i = 0; i < length; i++)
            {
                if (i < colors.Count)
                {
                    colorDictionary.Add(i, colors[i]);
                    continue;
                }

                // Indexes past the table wrap over the curve colours: i=10 gives 2+(8%8)=2, and
                // i=11 gives 3.
                int currentColorIndex = 2 + (i - 2) % (colors.Count - 2);
                {
                    colorDictionary.Add(i, colors[currentColorIndex]);
                }
            }

            colorDictionary.Add(length, new ColorWrapper(Colors.Gray));

            return colorDictionary;
        }

        private void OnApplicationClosing(object sender, EventArgs e)
        {
            Close();
        }

        protected void ChartWindowMove(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        protected void CloseZoomWindow(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Close();
        }

        protected void ZoomIn(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MaximizeZoomWindow();
        }

        private void MaximizeZoomWindow()
        {
            // Scales both sides by the smaller screen-to-window ratio, keeping the aspect ratio.
            // Example: a 800x600 window on a 1920x1080 screen has a vertical ratio of 1.8 and a
            // horizontal ratio of 2.4, so it becomes 1440x1080.
            var maximumVerticalRatio = SystemParameters.PrimaryScreenHeight / Height;
            var maximumHorizontalRatio = SystemParameters.PrimaryScreenWidth / Width;

            if (maximumVerticalRatio > maximumHorizontalRatio)
            {
                Height *= maximumHorizontalRatio;

                Width *= maximumHorizontalRatio;
            }
            else
            {
                Height *= maximumVerticalRatio;

                Width *= maximumVerticalRatio;
            }
        }
    }
}
