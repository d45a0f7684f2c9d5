/*
 * Base view for spirometry results. Derived views draw their charts in FillCharts, which runs on
 * load and again on each UnitChanged event. Pressing Space raises a help request unless a popup is
 * open. GetColorDictionary gives derived views a map from curve index to color, sized from a
 * session's enabled, undeleted trials of one type.
 */
using RenraLio;
using SyviVia.Enums;
using BradeRio;
using ValneviaUtilities.Visual;
using System.Windows;
using System.Windows.Input;
using DrataRa.Enums;
using DrataRa.Services;
using Res = ValneviaUtilities.ResourcesUtility;

namespace DrataRa.Views {

	public class BaseSpirometryResultsUserControl : DesertUserControl
	{
		/// <summary>
		/// Fixed palette. Keys 0 and 1 are gray and keys 2 to 9 come from resource colors. Indices
		/// past 9 cycle back through keys 2 to 9.
		/// </summary>
		private readonly Dictionary<int, ColorWrapper> _colors = new Dictionary<int, ColorWrapper>
		{
			{ 0, new ColorWrapper(System.Windows.Media.Colors.Gray) },
			{ 1, new ColorWrapper(System.Windows.Media.Colors.Gray) },
			{ 2, new ColorWrapper(Res.GetColor("SpirometryCurveColor1")) },
			{ 3, new ColorWrapper(Res.GetColor("SpirometryCurveColor2")) },
			{ 4, new ColorWrapper(Res.GetColor("SpirometryCurveColor3")) },
			{ 5, new ColorWrapper(Res.GetColor("SpirometryCurveColor4")) },
			{ 6, new ColorWrapper(Res.GetColor("SpirometryCurveColor5")) },
			{ 7, new ColorWrapper(Res.GetColor("SpirometryCurveColor6")) },
			{ 8, new ColorWrapper(Res.GetColor("SpirometryCurveColor7")) },
			{ 9, new ColorWrapper(Res.GetColor("SpirometryCurveColor8")) },
		};

		#region [Constructor]
		public BaseSpirometryResultsUserControl()
			: base(DesertEvent.UnitChanged, DesertEvent.ButtonPressed)
		{
			Loaded += (a, b) => { FillCharts(); };
		}
		#endregion

		#region [Private methods]
		protected virtual void FillCharts()
		{ }
		/// <summary>
		/// Returns keys 0 to totalCurves. totalCurves is 2, or 3 when any trial is Post or BRCH,
		/// plus a count of matching trials. An extra gray entry sits at key totalCurves. Example: 4
		/// Pre trials and no others give 2 + 4 = 6, so keys 0 to 5 come from the palette and key 6
		/// is gray.
		/// </summary>
		protected Dictionary<int, ColorWrapper> GetColorDictionary(SessionSpiro session, TrialTypeCode trialTypeCode)
		{
			Dictionary<int, ColorWrapper> colorDictionary = new Dictionary<int, ColorWrapper>();

			var trials = session.GetEnabledAndUndeletedTrials(trialTypeCode);

			bool isPostOrBroncoChall = trials.Any(t => t.PrePostTrial == PrePostTrialCode.Post) || trials.Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);

			int totalCurves = isPostOrBroncoChall ? 3 : 2;
			int typeCodeKeyCount = 0;

			if (session.IsBronchoChall(trialTypeCode))
			{
				// A broncho challenge counts both BRCH and Post trials. Otherwise only Post trials
				// are counted if any Post or BRCH exists, else only Pre trials.
				typeCodeKeyCount = trials.Count((t) => t.PrePostTrial == PrePostTrialCode.BRCH || t.PrePostTrial == PrePostTrialCode.Post);
			}
			else
			{
				typeCodeKeyCount = trials.Count((t) => t.PrePostTrial == (isPostOrBroncoChall ? PrePostTrialCode.Post : PrePostTrialCode.Pre));
			}
			totalCurves += typeCodeKeyCount;

			for (int i = 0; i < totalCurves; i++)
			{
				if (i < _colors.Count)
				{
					colorDictionary.Add(i, _colors[i]);
				}
				else
				{
					// Skips the two gray keys when wrapping. With 10 entries, i = 10 gives 2 + 8 %
					// 8 = 2 and i = 11 gives 3.
					var repeatedColorKey = 2 + (i - 2) % (_colors.Count - 2);
					colorDictionary.Add(i, _colors[repeatedColorKey]);
				}
			}

			colorDictionary.Add(totalCurves, new ColorWrapper(System.Windows.Media.Colors.Gray));

			return colorDictionary;
		}
		#endregion

		#region [BaseClass]
		public override void OnEventChanged(DesertEvent appEvent, object parameter)
		{
			base.OnEventChanged(appEvent, parameter);
			switch (appEvent)
			{
				case DesertEvent.UnitChanged:
					FillCharts();
					break;
				case DesertEvent.ButtonPressed:
					// The parameter must be a KeyEventArgs, because it is cast directly.
					if (!PopupUtility.IsPopupOpened())
						OnKeyPressed(null, (KeyEventArgs)parameter);
					break;
			}
		}
		private void OnKeyPressed(object sender, KeyEventArgs e)
		{
			if (PopupUtility.IsPopupOpened())
				return;
			if (e.Key == Key.Space)
				AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.HelpRequested, true);
		}
		#endregion
	}
}
