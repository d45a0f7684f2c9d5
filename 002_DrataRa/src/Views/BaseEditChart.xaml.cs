/*
 * Base window for chart pop-ups that sizes itself against the main window and the primary screen.
 * On load it scales its width by how far the main window is wider than the design width, or fits
 * itself to the screen if the scaled size would not fit. It then passes its constructor flag to
 * the main window's disable call and subscribes so it closes with the application. Closing always
 * re-enables the main window.
 */
using RenraLio.Models;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace DrataRa.Views
{
	public class BaseEditChart : Window
	{
		/// <summary>
		/// Keys 0 and 1 map to gray; keys 2 through 9 take resource colors 1 through 8 in order.
		/// </summary>
		protected Dictionary<int, ValneviaUtilities.Visual.ColorWrapper> colors = new Dictionary<int, ValneviaUtilities.Visual.ColorWrapper>{
		 { 0, new ValneviaUtilities.Visual.ColorWrapper(System.Windows.Media.Colors.Gray) },
		 { 1, new ValneviaUtilities.Visual.ColorWrapper(System.Windows.Media.Colors.Gray) },
		 { 2, new ValneviaUtilities.Visual.ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor1"))},
		 { 3, new ValneviaUtilities.Visual.ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor2"))},
		 { 4, new ValneviaUtilities.Visual.ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor3"))},
		 { 5, new ValneviaUtilities.Visual.ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor4"))},
		 { 6, new ValneviaUtilities.Visual.ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor5"))},
		 { 7, new ValneviaUtilities.Visual.ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor6"))},
		 { 8, new ValneviaUtilities.Visual.ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor7"))},
		 { 9, new ValneviaUtilities.Visual.ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor8"))}
		};

		public BaseEditChart(bool disableWindow = true)
		{
			Loaded += (a, b) =>
			{
				if (MainWindow.Instance.Width > ViewConstants.WINDOW_WIDTH)
				{
					// Example: main window 1.5 times the design width and this window 800x600
					// gives width 1200, unless 1200 or 900 exceeds the screen.
					double ratio = MainWindow.Instance.ActualWidth / ViewConstants.WINDOW_WIDTH;
					if (this.Width * ratio > SystemParameters.PrimaryScreenWidth ||
						this.Height * ratio > SystemParameters.PrimaryScreenHeight)
					{
						MaximizeZoomWindow();
					}
					else
					{
						this.Width = this.Width * ratio;
					}
				}
				MainWindow.Instance.DisableMainWindow(disableWindow);
				ValneviaUtilities.ApplicationNotificationCenter.SubscribeOnApplicationClosing(OnApplicationClosing, true);
			};
			Closing += (a, b) =>
			{
				// Passes false whatever flag the constructor received.
				MainWindow.Instance.DisableMainWindow(false);
			};
		}

		protected void ChartEditUserControlLoaded(RenraLio.TeeChartUserControl chart, RenraLio.ChartType chartType, RenraLio.TeeChartUserControl sourceChart)
		{
			JalbeRo.Services.ChartConfiguration chartConfiguration = new JalbeRo.Services.ChartConfiguration
			{
				ChartType = chartType
			};
			// The chart is configured with its type first, then the source chart's content is
			// copied into it.
			chart.Initialize(chartConfiguration);
			sourceChart.CloneChart(ref chart);
		}

		private void OnApplicationClosing(object sender, EventArgs e)
		{
			Close();
		}

		protected void ChartWindowMove(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		protected void CloseZoomWindow(object sender, MouseButtonEventArgs e)
		{
			Close();
		}

		protected void ZoomIn(object sender, MouseButtonEventArgs e)
		{
			MaximizeZoomWindow();
		}

		private void MaximizeZoomWindow()
		{
			// Scales width by the smaller ratio so the window fits the screen; Height is never
			// changed. Screen 1920x1080 and window 800x600 give ratios 1.8 and 2.4, so width
			// becomes 1440.
			double heightRatio = SystemParameters.PrimaryScreenHeight / this.Height;
			double widthRatio = SystemParameters.PrimaryScreenWidth / this.Width;

			if(heightRatio > widthRatio)
			{
				// Width is the limiting side here, so the window fills the screen width from the
				// top-left corner.
				this.Width *= widthRatio;
				this.Top = 0;
				this.Left = 0;
			}
			else
			{
				this.Width *= heightRatio;
			}
		}
	}
}
