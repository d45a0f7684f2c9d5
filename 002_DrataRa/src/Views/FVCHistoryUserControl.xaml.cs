/*
 * Shows a history of FVC trials in paired lists and a flow-volume chart built from the current
 * selection. The all-trials body list forwards selection changes to the view model and mirrors
 * them into its header list, then rebuilds the chart. The isUserSelectingByHeader and
 * isUserSelectingByBody flags stop those mirrored changes from echoing back. Clicking a series
 * marks its trial for comparison. The scroll handlers keep the paired scroll viewers aligned, but
 * only while the view model is not loading.
 */
using RenraLio.Models.TeeChart;
using JalbeRo.Views;
using BradeRio;
using VeldaTia;
using ValneviaUtilities.Visual;
using Steema.TeeChart.WPF;
using Grid = System.Windows.Controls.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    public partial class FVCHistoryUserControl : DesertUserControl
    {
        #region #members
        /// <summary>
        /// Resolved once from the dependency injector. Its SelectedTrials list is what FillChart
        /// draws and what SeriesClick searches.
        /// </summary>
        private readonly FVCHistoryViewModel viewModel;
        /// <summary>
        /// True while the header list is mirroring its selection into the body list, so the body
        /// handler does not copy it back again.
        /// </summary>
        private bool isUserSelectingByHeader;
        /// <summary>
        /// True while the body handler is updating the view model and the header list. It blocks
        /// the reverse mirroring and makes FillChart return early.
        /// </summary>
        private bool isUserSelectingByBody;
        /// <summary>
        /// Keys run 0 to 9 with no gaps, so GetColorDictionary can index by trial number directly.
        /// Index 9 is reused for any trial beyond the tenth.
        /// </summary>
        private readonly Dictionary<int, ColorWrapper> colors = new Dictionary<int, ColorWrapper>() {
            {0, new ColorWrapper(Colors.Gray) },
            {1, new ColorWrapper(Colors.Gray)}, //first will be best curve and have same color as second best
            {2, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor1")) },
            {3, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor2")) },
            {4, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor3")) },
            {5, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor4")) },
            {6, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor5")) },
            {7, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor6")) },
            {8, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor7")) },
            {9, new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor8")) },
        };
        #endregion

        #region #constructor
        public FVCHistoryUserControl()
        {
            InitializeComponent();
            viewModel = DrataRaDependencyInjector.Instance.Resolve<FVCHistoryViewModel>();

            // Lets the view model push a chosen best trial into the body list, which then goes
            // through the normal selection path.
            viewModel.OnSelectBest += BestSelected;
            this.DataContext = viewModel;
        }
        #endregion

        #region #methods

        #region #events and handlers
        private void ListAll_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Set before forwarding, because mirroring into the header fires
            // ListAllTrialsHeader_SelectionChanged, which must see this flag and skip copying
            // back.
            this.isUserSelectingByBody = true;
            foreach (var item in e.AddedItems)
            {
                viewModel.SelectItem(item as FVCItemViewModel);
            }
            foreach (var item in e.RemovedItems)
            {
                viewModel.DeselectItem(item as FVCItemViewModel);
            }

            // Skipped when the header started this change, since the header already holds the
            // wanted selection. The body list's full SelectedItems is copied rather than just the
            // delta.
            if (!isUserSelectingByHeader)
            {
                ((ListBox)this.listAllTrialsHeader).UnselectAll();
                foreach (var item in ((ListBox)listAllTrials).SelectedItems)
                {
                    ((ListBox)listAllTrialsHeader).SelectedItems.Add(item as FVCItemViewModel);
                }
            }
            // Reset before FillChart, otherwise its guard would return without redrawing.
            this.isUserSelectingByBody = false;

            FillChart();
        }


        /// <summary>
        /// Setting SelectedItem replaces the whole body selection with this one item, which raises
        /// ListAll_SelectionChanged and updates the view model, header and chart.
        /// </summary>
        private void BestSelected(FVCItemViewModel item)
        {
            listAllTrials.SelectedItem = item;
        }

        private void FillChart()
        {
            // Leaves the chart alone while a body selection change is still being applied.
            if (this.isUserSelectingByBody)
            {
                return;
            }
            // The chart control is thrown away and rebuilt on every call, so old series and the
            // old SeriesClick subscription go with it. Inserting at index 0 keeps it first among
            // the container's children, in grid row 1.
            fvChartContainer.Children.Remove(FVChart);
            FVChart = new TeeChartUserControl();
            Grid.SetRow(FVChart, 1);
            fvChartContainer.Children.Insert(0, FVChart);

            FVChart.Initialize(RenraLio.ChartType.FVC_FlowVolume);
            SessionSpiro session = new SessionSpiro();
            // Colours are taken from a fresh SessionSpiro's trial count, capped by the colors
            // table. They are used only when no trial is shown.
            var dict = GetColorDictionary(session);
            // Trials flagged TrialCalculated are never drawn.
            List<FVCItemViewModel> itemsToShow = viewModel.SelectedTrials.Where(t => !t.TrialCalculated).ToList();

            // One entry per drawn trial, keyed 0 to n-1 from each item's own LineBackground. For
            // example, two shown items give {0: first colour, 1: second colour}.
            Dictionary<int, ColorWrapper> dynamicColorDict = new Dictionary<int, ColorWrapper>();
            int index = 0;
            foreach (var item in itemsToShow)
            {
                dynamicColorDict.Add(index, new ColorWrapper(item.LineBackground));
                index++;
            }

            if (dynamicColorDict.Count == 0)
            {
                // fallback si no hay nada seleccionado
                dynamicColorDict = dict;
            }

            FVChart.GenerateService(session, dynamicColorDict);

            // Series numbers start at 2 and go up by one per trial, so two trials use series 2 and
            // 3.
            int numSerie = 2;
            int serieWidth;

            foreach (var currentItem in itemsToShow)
            {
                // A trial marked for comparison is drawn three times as thick as the others.
                serieWidth = currentItem.ToCompare ? 3 : 1;

                ColorWrapper currentColor = new ColorWrapper(currentItem.LineBackground);

                FVChart.AddSeries(
                    numSerie,
                    2,
                    false,
                    currentItem.Model.Id,
                    serieWidth
                );

                // Overrides whatever colour the service assigned, so each line matches its item's
                // LineBackground.
                FVChart.SetLineColor(numSerie, currentColor);

                // Volume in litres goes on the x-axis and flow in litres per second on the y-axis,
                // narrowed to float.
                foreach (CurvePointSpiro curvePoint in currentItem.Model.CurvePoints.Cast<CurvePointSpiro>())
                {
                    FVChart.AddPoint(
                        numSerie,
                        (float)curvePoint.Volume_L,
                        (float)curvePoint.Flow_Ls
                    );
                }

                FVChart.Series[numSerie].Cursor = System.Windows.Input.Cursors.Hand;
                FVChart.Series[numSerie].ShowInLegend = true;
                // The legend entry reads phase, date and time joined by " - ".
                FVChart.Series[numSerie].Title = $"{currentItem.PhaseText} - {currentItem.DateText} - {currentItem.TimeText}";

                numSerie++;
            }
            FVChart.ShowInfo(false);
            FVChart.SetClick();
            // Subscribed on the new chart instance only, so handlers do not pile up across
            // rebuilds.
            FVChart.SeriesClick += SeriesClick;
        }




        /// <summary>
        /// The clicked series is cast to ValneviaFastLine to read the trial id that AddSeries gave
        /// it.
        /// </summary>
        private void SeriesClick(object sender, Steema.TeeChart.WPF.Styles.Series s, int valueIndex, System.Windows.Input.MouseEventArgs e)
        {
            int trialId = ((ValneviaFastLine)s).TrialId;
            var item = viewModel.SelectedTrials.FirstOrDefault(t => t.Model.Id == trialId);
            // A click on a series whose trial is no longer among the selected trials is ignored.
            if (item == null)
            {
                return;
            }
            // The chart is not redrawn here, so the thicker width shows up the next time FillChart
            // runs.
            item.ToCompare = true;
            viewModel.CheckItemForComparison(item);
        }

        /// <summary>
        /// Builds one colour per trial in the session, falling back to a single black entry when
        /// the session has no trials.
        /// </summary>
        protected Dictionary<int, ColorWrapper> GetColorDictionary(SessionSpiro session)
        {
            Dictionary<int, ColorWrapper> tempDictionary = new Dictionary<int, ColorWrapper>();

            for (int i = 0; i < session.Trials.Count; i++)
            {
                if (i < colors.Count)
                {
                    tempDictionary.Add(i, colors[i]); //adds all the trials that will be shown
                }
                else
                {
                    // Overflow trials share the last colour. With 12 trials, indices 10 and 11
                    // both get the SpirometryCurveColor8 entry.
                    tempDictionary.Add(i, colors[colors.Count - 1]); //same as the last color if there are more items to show
                }
            }

            //if dictionary is empty
            if (tempDictionary.Count == 0)
            {
                tempDictionary.Add(0, new ColorWrapper(Colors.Black));
            }

            return tempDictionary;
        }

        #endregion

        #region #scrolls
        /// <summary>
        /// Vertical movement of the all-trials list is copied to its parameters viewer, and
        /// horizontal movement to its header. Checking each change separately means only the axis
        /// that moved is propagated.
        /// </summary>
        private void ListAllTrials_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (viewModel.IsLoading)
            {
                return;
            }
            if (e.VerticalChange != 0)
            {
                scrollParametersAllTrials.ScrollToVerticalOffset(e.VerticalOffset);
            }
            if (e.HorizontalChange != 0)
            {
                scrollAllTrialsHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        private void ListSelected_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (viewModel.IsLoading)
            {
                return;
            }
            if (e.VerticalChange != 0)
            {
                scrollParametersListSelected.ScrollToVerticalOffset(e.VerticalOffset);
            }
            if (e.HorizontalChange != 0)
            {
                scrollSelectedTrialsHeader.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        /// <summary>
        /// Mirrors the parameters viewer back into the all-trials viewer on both axes, so either
        /// side can drive the scroll.
        /// </summary>
        private void ScrollParametersAllTrials_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (viewModel.IsLoading)
            {
                return;
            }
            if (e.VerticalChange != 0)
            {
                scrollViewerAllTrials.ScrollToVerticalOffset(e.VerticalOffset);
            }
            if (e.HorizontalChange != 0)
            {
                scrollViewerAllTrials.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        /// <summary>
        /// Only vertical movement is mirrored here. Horizontal scrolling of the selected parameters
        /// is not linked.
        /// </summary>
        private void ScrollParametersListSelected_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (viewModel.IsLoading)
            {
                return;
            }
            if (e.VerticalChange != 0)
            {
                scrollSelectedTrials.ScrollToVerticalOffset(e.VerticalOffset);
            }
        }
        #endregion

        #region #selection
        private void ListAllTrialsHeader_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.isUserSelectingByHeader = true;
            // The header has no view-model calls of its own. Clearing and refilling the body list
            // raises ListAll_SelectionChanged, which does the view-model update and the redraw.
            if (!this.isUserSelectingByBody)
            {
                ((ListBox)this.listAllTrials).UnselectAll();
                foreach (var item in ((ListBox)this.listAllTrialsHeader).SelectedItems)
                {
                    ((ListBox)this.listAllTrials).SelectedItems.Add(item as FVCItemViewModel);
                }
            }
            this.isUserSelectingByHeader = false;
        }

        private void ListSelected_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The equality check stops the two selected-trial lists from setting each other in a
            // loop.
            if (this.listSelected.SelectedItem != this.listSelectedHeader.SelectedItem)
            {
                this.listSelectedHeader.SelectedItem = this.listSelected.SelectedItem;
            }
        }

        private void ListSelectedHeader_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.listSelected.SelectedItem != this.listSelectedHeader.SelectedItem)
            {
                this.listSelected.SelectedItem = this.listSelectedHeader.SelectedItem;
            }
        }
        #endregion

        #region #clear selected
        /// <summary>
        /// Clearing the header cascades: the header handler clears the body list, which deselects
        /// the trials in the view model and redraws an empty chart.
        /// </summary>
        private void BtnClearSelectedTrials_Click(object sender, RoutedEventArgs e)
        {
            ((ListBox)listAllTrialsHeader).UnselectAll(); //to unselect all items
        }
        #endregion

        #region #header scroll
        private void ScrollAllTrialsHeader_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only horizontal header movement is passed on, because the header has no vertical
            // counterpart.
            if (!viewModel.IsLoading && e.HorizontalChange != 0)
            {
                scrollViewerAllTrials.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
        }

        #endregion

        #endregion
    }
}
