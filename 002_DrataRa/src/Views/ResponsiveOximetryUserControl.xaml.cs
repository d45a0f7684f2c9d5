/*
 * Base view for oximetry results that finds its OxiResultsViewModel on the nearest ScrollViewer
 * ancestor, wires the distance text box and calculate button of OxiRoutesVar, and rebuilds the
 * SpO2, heart-rate and desaturation bar charts for the current session. On Loaded it hooks the
 * text and click handlers, draws the charts once and redraws them on each OnChangeSelection;
 * Unloaded detaches the same handlers. The protected fields must be set before Loaded, since the
 * hooks attach only when OxiRoutesVar is non-null. Distance edits reach the view model through
 * Distance_Changed, and the calculate button can fill the box with a distance derived from the
 * step count.
 */
namespace DrataRa.Views
{
    #region Usings
    using BradeRio;
    using ObreVan;
    using ValneviaUtilities.Visual;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using DrataRa.Helpers;
    using DrataRa.Properties;
    using DrataRa.ViewModels.OximetryExam.Results;
    #endregion

    /// <summary>
    /// ResponsiveOximetryUserControl
    /// </summary>
    public class ResponsiveOximetryUserControl : DesertUserControl
    {
        #region VARIABLES

        /// <summary>
        /// Taken from the ScrollViewer ancestor's DataContext, not from this control's own; it
        /// stays null when that context is another type, and then nothing is hooked.
        /// </summary>
        private OxiResultsViewModel _viewModel;

        protected OxiResultsTableGrid6WTDistanceRoutes OxiRoutesVar;
        protected Grid OxiBarBorderVar;
        protected Grid BmpBarBorderVar;
        protected Grid DesaturationBarBorderVar;
        protected JalbeRo.Views.TeeChartUserControl OxiBarChartVar;
        protected JalbeRo.Views.TeeChartUserControl BpmBarChartVar;
        protected JalbeRo.Views.TeeChartUserControl DesaturationBarChartVar;

        #endregion VARIABLES

        #region PROPERTIES


        #endregion PROPERTIES

        #region CONSTRUCTORS

        /// <summary>
        /// Constructor
        /// </summary>
        public ResponsiveOximetryUserControl()
        {
            Loaded += (a, b) =>
            {
                var sv = this.GetParentOfType<ScrollViewer>();
                if (sv?.DataContext != null)
                {
                    _viewModel = sv.DataContext as OxiResultsViewModel;
                }

                if (_viewModel != null && OxiRoutesVar != null)
                {
                    OxiRoutesVar.RoutesMeters.TextChanged += RoutesMeters_TextChanged;
                    OxiRoutesVar.CalculateDistanceButton.MouseUp += LinkCalculateMeters_MouseUp;

                    // Draws the charts for the session already selected, before any change event
                    // arrives.
                    ChangeSelection();
                    _viewModel.OnChangeSelection += ChangeSelection;
                }
            };

            Unloaded += (a, b) =>
            {
                // Detaching here keeps a later Loaded from subscribing the handlers a second time.
                if (_viewModel != null && OxiRoutesVar != null)
                {
                    OxiRoutesVar.RoutesMeters.TextChanged -= RoutesMeters_TextChanged;
                    OxiRoutesVar.CalculateDistanceButton.MouseUp -= LinkCalculateMeters_MouseUp;

                    _viewModel.OnChangeSelection -= ChangeSelection;
                }
            };

        }

        #endregion CONSTRUCTORS

        #region RESULTS

        private void RoutesMeters_TextChanged(object sender, TextChangedEventArgs e)
        {
            TrialOxi trial = _viewModel.CurrentSession.Model.TrialOxi;

            //sanity check
            if (int.TryParse(OxiRoutesVar.RoutesMeters.Text, out int distance))
            {
                // Only a value that differs from the trial's distance is forwarded, so text
                // written back from that same value, as in the reset below, does not call
                // Distance_Changed again.
                if (distance != trial.Distance)
                {
                    this._viewModel.Distance_Changed(distance);
                }
            }
            else
            {
                // Empty text is allowed so the box can be cleared while typing; any other
                // non-integer, such as 12a, is replaced by the trial's distance and a message is
                // shown.
                if (!OxiRoutesVar.RoutesMeters.Text.Equals(string.Empty))
                {
                    OxiRoutesVar.RoutesMeters.Text = trial.Distance.ToString();
                    ValneviaMessageBox.Instance.ShowModal(AppResources2.CharacterNotValid);
                }
            }
        }

        private void ChangeSelection()
        {
            if (_viewModel.CurrentSession == null)
            {
                return;
            }
            else
            {
                // A blank distance parameter leaves the box as it is.
                if(!string.IsNullOrWhiteSpace(_viewModel.Parameters.Distance))
                {
                    OxiRoutesVar.RoutesMeters.Text = _viewModel.Parameters.Distance;
                }

                // The previous charts are removed from their grids and replaced by new instances
                // on every change, not refreshed.
                OxiBarBorderVar.Children.Remove(OxiBarChartVar);
                BmpBarBorderVar.Children.Remove(BpmBarChartVar);
                DesaturationBarBorderVar.Children.Remove(DesaturationBarChartVar);

                OxiBarChartVar = null;
                DesaturationBarChartVar = null;

                OxiBarChartVar = new JalbeRo.Views.TeeChartUserControl();
                BpmBarChartVar = new JalbeRo.Views.TeeChartUserControl();
                DesaturationBarChartVar = new JalbeRo.Views.TeeChartUserControl();

                OxiBarChartVar.ToolTip = ToolTipResources.OXISpO2Graph;
                BpmBarChartVar.ToolTip = ToolTipResources.OXIHRGraph;

                // Inserted at index 0, each chart comes first among its grid's children, so later
                // children draw above it.
                OxiBarBorderVar.Children.Insert(0, OxiBarChartVar);
                BmpBarBorderVar.Children.Insert(0, BpmBarChartVar);
                DesaturationBarBorderVar.Children.Insert(0, DesaturationBarChartVar);

                // Each chart gets its type before GenerateService builds it from the session
                // model; series 0 is then coloured from a named resource.
                OxiBarChartVar.Initialize(RenraLio.ChartType.OXY_SpO2Bar);
                BpmBarChartVar.Initialize(RenraLio.ChartType.OXY_BpmBar);
                DesaturationBarChartVar.Initialize(RenraLio.ChartType.OXY_SleepDesatBar);

                OxiBarChartVar.GenerateService(_viewModel.CurrentSession.Model);

                OxiBarChartVar.SetLineColor(0, ValneviaUtilities.ResourcesUtility.GetColorWrapper("OximetrySpo2Color"));

                BpmBarChartVar.GenerateService(_viewModel.CurrentSession.Model);
                BpmBarChartVar.SetLineColor(0, ValneviaUtilities.ResourcesUtility.GetColorWrapper("OximetryBpmColor"));

                DesaturationBarChartVar.GenerateService(_viewModel.CurrentSession.Model);
                DesaturationBarChartVar.SetLineColor(0, ValneviaUtilities.ResourcesUtility.GetColorWrapper("OximetryDesatShadowColor"));
            }
        }

        private void LinkCalculateMeters_MouseUp(object sender, MouseButtonEventArgs e)
        {
            TrialOxi trialOxi = _viewModel.CurrentSession.Model.TrialOxi;
            double paramValue = 0;

            // Steps are computed only for a six-minute walk test with a trial; otherwise
            // paramValue stays 0 and the method returns early.
            if (_viewModel.Is6WT && trialOxi != null)
            {
                WalkTestAnalysis oxiAnalyzer = new WalkTestAnalysis();

                oxiAnalyzer.WalkTestPredictedDistanceMeters(trialOxi.Session.Patient, trialOxi.DateAndTime, trialOxi.Distance);

                TrialOxi trialOxi_WithAllParameters = oxiAnalyzer.Get6MwtParams(trialOxi, trialOxi.TimeStep_sec, trialOxi.Session.Patient.Height, trialOxi.Session.Patient.Weight);

                if (trialOxi.Parameters != null)
                {
                    paramValue = trialOxi_WithAllParameters.GetParamaterMeasuredValue(BradeRio.ParameterCode.OXI_WALK_STEPS);
                }
            }

            // A step count of zero leaves both the distance and the calculated-distance text
            // unchanged.
            if (paramValue == 0)
            {
                return;
            }

            // The step count is truncated to int for the conversion and the distance is truncated
            // for display, so 412.8 m is shown and written as 412.
            double distanceFromSteps = WalkTestAnalysis.CalculateDistanceFromSteps(trialOxi.Session.Patient, (int)paramValue);

            string message = string.Format(AppResources2.SetDistanceFromSteps, ((int)distanceFromSteps).ToString(), paramValue.ToString("N"));

            if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message))
            {
                // Writing the box raises RoutesMeters_TextChanged, which forwards the new distance
                // when it differs from the trial's.
                this.OxiRoutesVar.RoutesMeters.Text = ((int)distanceFromSteps).ToString();
            }

            // Runs whether or not the user confirmed.
            _viewModel.ShowHideTextDistanceCalculated();
        }

        #endregion RESULTS
    }
}
