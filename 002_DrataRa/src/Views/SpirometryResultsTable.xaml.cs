/*
 * Builds a spirometry results table in code from a ParametersTableViewModel, using four WPF grids:
 * a summary-selection row, column headers, row headers and parameter cells. The three horizontal
 * grids get their column definitions added together so their indices match: even indices hold data
 * and odd indices hold 1-pixel separators. A new DataContext, or a refresh or load event, clears
 * the grids and runs BuildTable. BuildTable first creates the row headers, which record which
 * parameter code sits in which row, and then lays out either bronchial-challenge columns or
 * pre/post columns and places cells by looking up those rows. Width and trial-added events pad the
 * table with blank columns to fill the container, and the scroll handlers keep the header scroll
 * viewers in step with the main one.
 */
using BradeRio;
using SeltaVel;
using ValneviaUtilities.Visual;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using DrataRa.Enums;
using DrataRa.Helpers.Result;
using DrataRa.Helpers.Services;
using DrataRa.Models.Result;
using DrataRa.Services;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    public partial class SpirometryResultsTable : DesertUserControl
    {
        /// <summary>
        /// Width of one data column. Grid widths are (ColumnWidth + SeparatorWidth) per logical
        /// column, and AddEmptyColumns divides the free container width by this value to decide how
        /// many columns fit.
        /// </summary>
        private const double ColumnWidth = 71;
        /// <summary>
        /// Fixed width given to each BestResultSelection control placed in the summary row.
        /// </summary>
        private const double BestWidth = 70;
        private const double SeparatorWidth = 1;
        /// <summary>
        /// Shared pixel height for rows in both rowHeadersGrid and parameterGrid, which keeps
        /// header rows level with cell rows.
        /// </summary>
        private const double RowHeight = 25;
        /// <summary>
        /// Minimum row count. Rows beyond the real parameter list are left as blank padding.
        /// </summary>
        private const int defaultRowNumber = 9;

        /// <summary>
        /// Number of logical columns, each a data column plus its separator. It sizes the three
        /// horizontal grids and grows by one for each pair AddEmptyColumns appends.
        /// </summary>
        private int ColumnNumber;
        /// <summary>
        /// Row count chosen by BuildTable. AddEmptyColumns uses it to fill padding rows as well.
        /// </summary>
        private int RowNumber;
        /// <summary>
        /// Last known width of the table container, kept for later AddEmptyColumns calls when no
        /// new width is available.
        /// </summary>
        private double containerWidth;

        /// <summary>
        /// Queried anew on each access, so it always reflects the current children of
        /// parameterGrid.
        /// </summary>
        internal IEnumerable<BaseTableCell> AllCells => parameterGrid.Children.OfType<BaseTableCell>();
        internal IEnumerable<SpirometryResultsTableColumnHeader> Headers => columnHeaderGrid.Children.OfType<SpirometryResultsTableColumnHeader>();
        internal IEnumerable<BestResultSelection> SummaryHeaders => bestGrid.Children.OfType<BestResultSelection>();
        internal ParametersTableViewModel ViewModel { get; set; }
        /// <summary>
        /// Row index to parameter code. AddRowHeadersColumn fills it, and CreateParameterCell and
        /// HighlightBestParameters use it to find the row for a code.
        /// </summary>
        private Dictionary<int, ParameterCode> CodeAndRowValues { get; set; }
        /// <summary>
        /// Looked up on every access from the view model's current trial type.
        /// </summary>
        private SpirometryTableHelper TableHelper => SpirometryTableHelper.GetInstance(ViewModel.TrialType);
        /// <summary>
        /// Grid column index (the logical column times two) to the trial shown in that column.
        /// Columns that hold no trial have no key, and such cells get trial id 0.
        /// </summary>
        internal Dictionary<int, TrialColumnViewModel> TrialAndColumnValues { get; private set; }
        /// <summary>
        /// Minimum logical column count for BT tables in AddEmptyColumns. AddTrialsColumns
        /// overwrites it with 6 or 9 depending on the trial type.
        /// </summary>
        private int defaultColumnNumber = 6;
        /// <summary>
        /// Minimum logical column count used by AddEmptyColumns for every trial type other than BT.
        /// </summary>
        private int defaultColumnNumberV2 = 9;

        public SpirometryResultsTable()
        {
            InitializeComponent();
            // The table is built from the DataContext, so it appears once a
            // ParametersTableViewModel is assigned.
            DataContextChanged += ParametersTable_DataContextChanged;
            parameterGrid.MouseLeave += ParametersTable_MouseLeave;

            // These four subscriptions route the events to OnEventChanged. Unsubscribe, attached
            // to Unloaded below, removes the same four.
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.TableColumnWidthRecalculated, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SpirometryResultsRefreshed, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ResultsTableTrialAdded, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ResultsSpirometryLoaded, this);

            // Keeps the row-header border margin in line with the visibility of the horizontal
            // scroll bar.
            mainScrollViewer.SizeChanged += mainScrollViewer_SizeChanged;

            Unloaded += Unsubscribe;
        }

        private void Unsubscribe(object sender, RoutedEventArgs e)
        {
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.TableColumnWidthRecalculated, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.SpirometryResultsRefreshed, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ResultsTableTrialAdded, this);
            AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.ResultsSpirometryLoaded, this);
        }

        /// <summary>
        /// Width events only pad the table with blank columns, while refresh and load events
        /// rebuild it completely.
        /// </summary>
        public override void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            base.OnEventChanged(appEvent, parameter);

            // Finds the ancestor Grid named tableContainer. Its width is used when an event
            // carries no width.
            Grid container = VisualTreeUtility.GetParentOfTypeByName<Grid>(this, "tableContainer");

            switch (appEvent)
            {
                case DesertEvent.TableColumnWidthRecalculated:
                case DesertEvent.ResultsTableTrialAdded:

                    // A non-null parameter on these events is expected to be a boxed double width
                    // in pixels. The cast throws on any other type.
                    if (parameter != null) containerWidth = (double)parameter;
                    else containerWidth = container.ActualWidth;

                    AddEmptyColumns(containerWidth);
                    break;

                case DesertEvent.SpirometryResultsRefreshed:
                case DesertEvent.ResultsSpirometryLoaded:
                    // The rebuild is queued on the UI dispatcher and runs later. The container was
                    // found beforehand and is captured by the lambda.
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        ResetTable();

                        // New dictionaries are required because BuildTable fills them with
                        // Dictionary.Add, which throws on a key left over from a previous build.
                        CodeAndRowValues = new Dictionary<int, ParameterCode>();
                        TrialAndColumnValues = new Dictionary<int, TrialColumnViewModel>();

                        BuildTable();

                        // When no container was found, the previous containerWidth is reused.
                        if (container != null) containerWidth = container.ActualWidth;
                        AddEmptyColumns(containerWidth);
                    });
                    break;
                default:
                    break;
            }
        }

        private void mainScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Forces a layout pass so that ComputedHorizontalScrollBarVisibility reflects the new
            // size before it is read.
            UpdateLayout();
            // Adds a 7-pixel bottom margin to the parameters header border while the horizontal
            // scroll bar is shown, and removes it when the scroll bar is hidden.
            if (mainScrollViewer.ComputedHorizontalScrollBarVisibility == Visibility.Visible) parametersHeaderBorder.Margin = new Thickness(0, 0, 0, 7);
            else parametersHeaderBorder.Margin = new Thickness(0);
        }

        /// <summary>
        /// Row headers must be built before any column method runs, because the column methods
        /// place cells through CodeAndRowValues, which AddRowHeadersColumn fills.
        /// </summary>
        private void BuildTable()
        {
            var rowCount = 0;
            // The table has at least defaultRowNumber rows. For example, 4 parameters give 9 rows
            // (5 of them padding), 12 parameters give 12 rows, and a new session always gets 9.
            if (ViewModel.IsNewSession || ViewModel.ParametersOrderedList.Count < defaultRowNumber)
            {
                rowCount = defaultRowNumber;
            }
            else
            {
                rowCount = Math.Max(ViewModel.ParametersOrderedList.Count, defaultRowNumber);
            }

            RowNumber = rowCount;
            AddRowHeadersColumn(RowNumber);

            if (ViewModel.IsBronchoChall)
            {
                AddBroncoChallengeTrialsColumns(RowNumber);
            }
            else
            {
                AddTrialsColumns(RowNumber);
            }
        }

        /// <summary>
        /// Each row gets a bordered cell with a bottom line. Only rows that have a parameter, in an
        /// existing session, get a label and a CodeAndRowValues entry.
        /// </summary>
        private void AddRowHeadersColumn(int rowNumber)
        {
            for (int i = 0; i < rowNumber; i++)
            {
                rowHeadersGrid.RowDefinitions.Add(new RowDefinition());
                rowHeadersGrid.RowDefinitions[i].Height = new GridLength(RowHeight);

                Border headerBorder = new Border();
                headerBorder.BorderBrush = ResourcesUtility.SecondSystemBrush;
                headerBorder.BorderThickness = new Thickness(0, 0, 0, 1);
                Grid.SetRow(headerBorder, i);
                rowHeadersGrid.Children.Add(headerBorder);

                // The order of ParametersOrderedList sets the row order. ElementAt(i) takes the
                // i-th pair, so row i shows parameter i.
                if (ViewModel.IsNewSession == false && i < ViewModel.ParametersOrderedList.Count)
                {
                    KeyValuePair<ParameterCode, MeasureUnitCode> parameter = ViewModel.ParametersOrderedList.ElementAt(i);
                    CodeAndRowValues.Add(i, parameter.Key);

                    // The label joins the parameter code and its unit, for example "code (unit)",
                    // using their custom string forms.
                    TextBlock parameterText = new TextBlock()
                    {
                        Style = (Style)table.FindResource("parameterNameStyle"),
                        Text = parameter.Key.ToCustomString() + " (" + parameter.Value.ToCustomString() + ")"
                    };
                    headerBorder.Child = parameterText;
                }
            }
        }

        /// <summary>
        /// Logical column layout: five reference columns (PRED, LLN, PRE, %PRED, Z-Score), then the
        /// visible pre trials, then a single POST column if any post trial exists, then the
        /// bronchial-challenge trials. For example, with 2 pre trials, 3 challenge trials and post
        /// trials present, there are 5+2+1+3 = 11 logical columns in 22 grid columns.
        /// </summary>
        private void AddBroncoChallengeTrialsColumns(int rowNumber)
        {
            var isPreTrialVisible = UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.Show_Pre_Trials);
            // Pre trials take no columns when the Show_Pre_Trials setting is off.
            var preTrialCount = isPreTrialVisible ? ViewModel.PreTrialCount : 0;
            var bronchoChallTrialCount = ViewModel.BronchoChallTrialCount;
            // Any number of post trials collapses to a single POST column.
            var postTrialCount = ViewModel.PostTrialCount > 0 ? 1 : 0;
            const int parametersCount = 5;
            // Controls the acceptability indicator on every summary selection control created
            // below.
            Visibility showPrecision = UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.Show_Trial_Acceptability) ? Visibility.Visible : Visibility.Collapsed;
            SpirometryResultsTableColumnHeader header;
            BestResultSelection headerTest;

            var totalColumns = parametersCount + preTrialCount + bronchoChallTrialCount + postTrialCount;

            // Sets the shared headerTest variable and puts a summary selection control in the same
            // grid column as the header.
            void GenerateBestResultSelection(int currentColumn)
            {
                headerTest = new BestResultSelection()
                {
                    Width = BestWidth
                };
                headerTest.acceptability.Visibility = showPrecision;
                Grid.SetColumn(headerTest, currentColumn);
                bestGrid.Children.Add(headerTest);
            }

            // The second argument is ignored by AddRows. Rows are added in order starting at 0.
            for (int j = 0; j < rowNumber; j++)
            {
                AddRows(j, 0);
            }

            // Even grid indices are data columns and odd indices are separators. Logical column
            // index = i / 2, so i = 10 is logical column 5, the first trial column.
            for (int i = 0; i < totalColumns * 2; i++)
            {
                AddColumn();

                if (i % 2 == 1)
                {
                    AddVerticalSeparators(i);
                }
                else
                {
                    var index = i / 2;

                    header = new SpirometryResultsTableColumnHeader();

                    // Captures the current header and i. It turns off header colouring when post
                    // or challenge trials exist, then adds the summary selection control.
                    void GenerateHeader()
                    {
                        if (ViewModel.PostTrialCount > 0 || ViewModel.BronchoChallTrialCount > 0) header.IsColorUsed = false;
                        GenerateBestResultSelection(i);
                    }

                    if (index < parametersCount)
                    {
                        header.Text = index switch
                        {
                            0 => "PRED",
                            1 => "LLN",
                            2 => "PRE",
                            3 => "%PRED",
                            4 => "Z-Score",
                            _ => "",
                        };

                        // Only the PRE reference column gets the rectangle brush, taken from the
                        // SpirometryCurveColor1 resource.
                        if (index == 2) header.RectangleBrush = new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor1")).Brush;
                    }
                    else if (index >= parametersCount && index < preTrialCount + parametersCount)
                    {
                        GenerateHeader();
                    }
                    else if (index >= preTrialCount + parametersCount && index < preTrialCount + parametersCount + postTrialCount)
                    {
                        header.IsColorUsed = true;
                        header.Text = ("POST");
                    }
                    else if (index >= preTrialCount + parametersCount + postTrialCount)
                    {
                        GenerateBestResultSelection(i);
                    }

                    Grid.SetColumn(header, i);
                    columnHeaderGrid.Children.Add(header);
                }
            }

            // Reference values go into fixed logical columns: 0 predicted, 1 LLN, 2 best pre, 3
            // %PRED, 4 Z-Score. CreateParameterCell doubles these to get grid indices.
            foreach (ParameterSLLModel parameter in ViewModel.LlnTrial.ParameterSLL)
            {
                CreateParameterCell(parameter, 1);
            }

            foreach (ParameterPredictedModel parameter in ViewModel.PredictedTrial.ParameterPredicted)
            {
                CreateParameterCell(parameter, 0);
            }
            // Id of the best pre trial, or 0 when there is none. It is passed as the trial id of
            // the best-value cells.
            var preTrialId = ViewModel.Model.GetBestTrial(ViewModel.TrialType, PrePostTrialCode.Pre, false)?.Id ?? 0;
            foreach (ParameterBestModel parameter in ViewModel.BestTrial.ParameterBest)
            {
                CreateParameterCell(parameter, 2, preTrialId);
            }

            foreach (ParameterZScoreModel parameter in ViewModel.ZScoreTrial.ParameterZScore)
            {
                CreateParameterCell(parameter, 4);
            }

            foreach (ParameterPercentPredictedModel parameter in ViewModel.PercentPredictedTrial.ParameterPercentPredicted)
            {
                CreateParameterCell(parameter, 3);
            }

            foreach (ParameterBestPostModel parameter in ViewModel.BestPostTrial.ParameterBest)
            {
                // The best post values go into the POST column, which comes right after the
                // pre-trial columns.
                CreateParameterCell(parameter, preTrialCount + 5);
            }

            // Trial columns start right after the five reference columns whether or not pre trials
            // are shown, because the pre columns come first.
            int currentTrialColumn = 5;
            if (!isPreTrialVisible || preTrialCount == 0)
            {
                currentTrialColumn = parametersCount;
            }

            // The helper is cleared and then refilled with the trials shown in this build.
            TableHelper.ResetHelper();
            int minimumPreBestIndexColumn = 0;
            // 1000 is the "none yet" sentinel. The lowest BestOrder below it wins, and with strict
            // < the first trial in list order wins a tie.
            int minimumPreBestIndex = 1000;

            int minimumPostBestIndexColumn = 0;
            int minimumPostBestIndex = 1000;

            // Trials are placed in TrialModels order. Each included trial takes the next logical
            // column.
            foreach (TrialColumnViewModel trialViewModel in ViewModel.TrialModels.Where(t => t.Deleted == false))
            {
                if (trialViewModel.IsPost)
                {
                    // A post trial only tags the header in the next column with its id and moves
                    // on. It gets no cells, no click handler and no star.
                    header = Headers.Single(h => h.Column == (currentTrialColumn * 2));
                    header.TrialId = trialViewModel.Id;
                    currentTrialColumn++;
                    continue;
                }

                //If IsBronchoChall and is Pre then we need to check if the resultsPreVisible is true to show the column
                if (ViewModel.IsBronchoChall &&
                    !isPreTrialVisible && !trialViewModel.IsBronchoChall)
                {
                    continue;
                }

                trialViewModel.TableViewModel = DataContext as ParametersTableViewModel;
                TableHelper.TrialColumnViewModels.Add(trialViewModel);

                // Keyed by grid index. For example, logical column 7 maps to key 14, which matches
                // the header's Column and the cells' Column.
                TrialAndColumnValues.Add(currentTrialColumn * 2, trialViewModel);
                header = Headers.Single(h => h.Column == (currentTrialColumn * 2));
                header.TrialId = trialViewModel.Id;
                header.TrialType = trialViewModel.TrialType;
                header.DataContext = trialViewModel;
                header.Table = this;
                // Enumerable.Single throws unless exactly one session trial has this id. The
                // header shows the trial's time in the long time pattern of the current UI
                // culture.
                header.Text = ((Session)ViewModel.Model).Trials.Single(t => t.Id == trialViewModel.Id).DateAndTime.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.LongTimePattern);

                BestResultSelection headerBest = SummaryHeaders.Single(h => Grid.GetColumn(h) == currentTrialColumn * 2);
                // Clicking the trial's summary control opens an acceptability popup filled with
                // this trial's values. The lambda captures this iteration's trial.
                headerBest.MouseLeftButtonDown += (a, b) =>
                {
                    AcceptabilityPopupViewModel acceptabilityPopupViewModel = DrataRaDependencyInjector.Instance.Resolve<AcceptabilityPopupViewModel>();
                    acceptabilityPopupViewModel.InitializeValues(trialViewModel.DeviceAtsStandard, trialViewModel.TrialAcceptability, trialViewModel.FvcAcceptability, trialViewModel.Fev1Acceptability, trialViewModel.QualityMessages, trialViewModel.QualityInstructions, trialViewModel.TrialType);
                    PopupUtility.ShowNewPopup(new Views.SpirometryExams.Results.Elements.Table.AcceptabilityPopup() { DataContext = acceptabilityPopupViewModel }, PopupType.GENERAL_POPUP);
                };

                // Challenge trials compete for the post star, and all other included trials
                // compete for the pre star.
                if (trialViewModel.IsBronchoChall)
                {
                    if(trialViewModel.BestOrder < minimumPostBestIndex)
                    {
                        minimumPostBestIndex = trialViewModel.BestOrder;
                        minimumPostBestIndexColumn = currentTrialColumn * 2;
                    }
                }
                else if (trialViewModel.BestOrder < minimumPreBestIndex)
                {
                    minimumPreBestIndex = trialViewModel.BestOrder;
                    minimumPreBestIndexColumn = currentTrialColumn * 2;
                }

                foreach (ParameterModel parameter in trialViewModel.Parameters)
                {
                    // CreateParameterCell skips codes that have no row and values equal to "0", so
                    // those cells are filled by the gap pass below.
                    CreateParameterCell(parameter, currentTrialColumn, trialViewModel.Id);
                }

                currentTrialColumn++;
            }

            if (minimumPreBestIndex != 1000)
            {
                TextBlock star = SummaryHeaders.Single(h => Grid.GetColumn(h) == minimumPreBestIndexColumn).star;
                star.Visibility = Visibility.Visible;
            }

            if (minimumPostBestIndex != 1000)
            {
                TextBlock star = SummaryHeaders.Single(h => Grid.GetColumn(h) == minimumPostBestIndexColumn).star;
                star.Visibility = Visibility.Visible;
            }

            // Snapshot of the cells placed so far, used by the gap pass to find empty data cells.
            var parameters = AllCells.ToList();

            for (int column = 0; column < parameterGrid.ColumnDefinitions.Count; column += 2)
            {
                // Only rows holding a real parameter get "-" placeholders here. Padding rows are
                // filled later by AddEmptyColumns with plain cells.
                for (int row = 0; row < parameterGrid.RowDefinitions.Count && row < ViewModel.ParametersOrderedList.Count; row++)
                {
                    //Checks if there's already a cell in the grid
                    if (parameters.Any(cell => cell.Row == row && cell.Column == column))
                        continue;

                    // Placeholders in a trial column carry that trial's id and Disabled flag.
                    // Other columns get id 0 and are not disabled.
                    var trialId = TrialAndColumnValues.ContainsKey(column) ? TrialAndColumnValues[column].Id : 0;

                    ParameterModel parameterModel = new ParameterModel
                    {
                        Value = "-",
                        TrialId = trialId,
                        Disabled = TrialAndColumnValues.ContainsKey(column) && TrialAndColumnValues[column].Disabled
                    };
                    var cell = CreateParameterTableCell(parameterModel, trialId);
                    AddCellToGrid(cell, row, column);
                }
            }

            if (UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.Show_Best_Values))
            {
                // Highlighting must come after the trial cells exist, because it searches AllCells
                // by row, column and value.
                HighlightBestParameters(true, isPreTrialVisible);
            }

            ColumnNumber = totalColumns;
            // With 11 logical columns each grid is (71 + 1) * 11 = 792 pixels wide.
            bestGrid.Width = (ColumnWidth + SeparatorWidth) * totalColumns;
            columnHeaderGrid.Width = (ColumnWidth + SeparatorWidth) * totalColumns;
            parameterGrid.Width = (ColumnWidth + SeparatorWidth) * totalColumns;
        }

        /// <summary>
        /// Two layouts. A non-post session has the reference columns followed by the trials. A post
        /// session adds a summary block and post trials after the pre trials. BT uses 3 reference
        /// columns (PRED, PRE, %PRED) and a 3-column summary (POST, %PRED, %CHG); other types use 5
        /// and 4 (POST, %PRED, Z-Score, %CHG).
        /// </summary>
        private void AddTrialsColumns(int rowNumber) {
            var isPreTrialVisible = UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.Show_Pre_Trials);
            // Pre-trial columns are dropped only in post sessions with the Show_Pre_Trials setting
            // off, because || binds before ?:.
            var preTrialCount = !ViewModel.IsPost|| isPreTrialVisible ? ViewModel.PreTrialCount : 0 ;
            var postTrialCount = ViewModel.PostTrialCount;
            var isBestTest = ViewModel.TrialType == TrialTypeCode.BT;
            var defaultParameters = isBestTest ? 3 : 5;
            // Reference plus summary columns: 3+3 = 6 for BT and 5+4 = 9 otherwise.
            // AddEmptyColumns also uses this value as the BT minimum.
            defaultColumnNumber = isBestTest ? 6 : 9;
            var count = defaultColumnNumber;

            if (!ViewModel.IsNewSession)
            {
                // For example, a non-BT post session with 3 pre and 2 post trials gets 3 + 2 + 9 =
                // 14 logical columns: 0-4 reference, 5-7 pre, 8-11 summary, 12-13 post. A non-post
                // session with 3 trials gets 3 + 5 = 8.
                count = preTrialCount + (ViewModel.IsPost ? postTrialCount + defaultColumnNumber : defaultParameters);
            }

            for (int j = 0; j < rowNumber; j++)
            {
                AddRows(j, 0);
            }

            // The acceptability indicator is never shown for BT, whatever the setting.
            Visibility showPrecision = (UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.Show_Trial_Acceptability) && !isBestTest)
                ? Visibility.Visible
                : Visibility.Collapsed;

            void GenerateBestResultSelection(int columnIndex)
            {
                BestResultSelection headerTest = new BestResultSelection()
                {
                    Width = BestWidth
                };
                headerTest.acceptability.Visibility = showPrecision;
                Grid.SetColumn(headerTest, columnIndex);
                bestGrid.Children.Add(headerTest);
            }

            for (int i = 0; i < count * 2; i++)
            {
                AddColumn();

                if (i % 2 == 1)
                {
                    AddVerticalSeparators(i);
                    continue;
                }

                SpirometryResultsTableColumnHeader header = new SpirometryResultsTableColumnHeader();

                // A new session gets headers with no text and no summary controls in every column.
                if (!ViewModel.IsNewSession)
                {
                    int currentColumn = i / 2;
                    if (currentColumn < defaultParameters)
                    {
                       if(isBestTest) {
                            header.Text = currentColumn switch
                            {
                                0 => "PRED",
                                1 => "PRE",
                                2 => "%PRED",
                                _ => "",
                            };
                        } else {
                            header.Text = currentColumn switch
                            {
                                0 => "PRED",
                                1 => "LLN",
                                2 => "PRE",
                                3 => "%PRED",
                                4 => "Z-Score",
                                _ => "",
                            };
                        }

                        // The PRE column (1 for BT, 2 otherwise) is coloured only in post sessions
                        // that contain at least one non-post trial.
                        if (currentColumn == ( (isBestTest) ? 1 : 2 ) && ViewModel.IsPost && ViewModel.TrialModels.Any(tm=> !tm.IsPost))
                            header.RectangleBrush = new ColorWrapper(ValneviaUtilities.ResourcesUtility.GetColor("SpirometryCurveColor1")).Brush;

                    }
                    else if (currentColumn >= defaultParameters && currentColumn < preTrialCount + defaultParameters)
                    {
                        if (ViewModel.IsPost) 
                            header.IsColorUsed = false;
                        
                        GenerateBestResultSelection(i);
                      
                    }
                    else if (currentColumn >= preTrialCount + defaultParameters && currentColumn < preTrialCount + defaultColumnNumber)
                    {
                        if(isBestTest) {
                            // The offset from the start of the summary block picks the label. For
                            // example, non-BT with 3 pre trials: logical 8 is POST, 9 %PRED, 10
                            // Z-Score, 11 %CHG.
                            header.Text = (currentColumn - (preTrialCount + 3)) switch
                            {
                                0 => "POST",
                                1 => "%PRED",
                                2 => "%CHG",
                                _ => "",
                            };
                        } else {
                            header.Text = (currentColumn - (preTrialCount + 5)) switch
                            {
                                0 => "POST",
                                1 => "%PRED",
                                2 => "Z-Score",
                                3 => "%CHG",
                                _ => "",
                            };
                        }
                    }
                    else if (currentColumn >= preTrialCount + defaultColumnNumber)
                    {
                        GenerateBestResultSelection(i);
                    }
                }

                Grid.SetColumn(header, i);
                columnHeaderGrid.Children.Add(header);
            }

            if (!ViewModel.IsNewSession)
            {
                if(!isBestTest){
                    foreach (ParameterSLLModel parameterSLL in ViewModel.LlnTrial.ParameterSLL)
                    {
                        CreateParameterCell(parameterSLL, 1);
                    }
                }
            

                foreach (ParameterPredictedModel parameter in ViewModel.PredictedTrial.ParameterPredicted)
                {
                    CreateParameterCell(parameter, 0);
                }

                // A best-pre trial id is attached only in post sessions. Otherwise the best-value
                // cells carry 0.
                var preTrialId = ViewModel.IsPost ? ViewModel.Model.GetBestTrial (ViewModel.TrialType, PrePostTrialCode.Pre, false)?.Id ?? 0 : 0 ;
                foreach (ParameterBestModel parameter in ViewModel.BestTrial.ParameterBest)
                {
                    CreateParameterCell(parameter, isBestTest ? 1: 2, preTrialId);
                }

                if(!isBestTest){
                    foreach (ParameterZScoreModel parameter in ViewModel.ZScoreTrial.ParameterZScore)
                    {
                        CreateParameterCell(parameter, 4);
                    }
                }


                foreach (ParameterPercentPredictedModel parameter in ViewModel.PercentPredictedTrial.ParameterPercentPredicted)
                {
                    CreateParameterCell(parameter, isBestTest ? 2: 3);
                }


                // First trial column, right after the reference columns.
                int currentColumn = isBestTest ? 3 : 5;
                var defaultParameterCount = isBestTest ? 3 : 5;
                if (ViewModel.IsPost) 
                {
                    foreach (ParameterBestPostModel parameter in ViewModel.BestPostTrial.ParameterBest)
                    {
                        // Summary cells sit at fixed offsets past the pre columns: BT POST 3,
                        // %PRED 4, %CHG 5; non-BT POST 5, %PRED 6, Z-Score 7, %CHG 8.
                        CreateParameterCell(parameter, preTrialCount + (isBestTest? 3: 5));
                    }
                    if(!isBestTest){
                        foreach (ParameterZScoreModel parameter in ViewModel.ZScorePostTrial.ParameterZScore)
                        {
                            CreateParameterCell(parameter, preTrialCount + 7);
                        }
                    }

                    foreach (ParameterPercentPredictedPostModel parameter in ViewModel.PercentPredictedPostTrial.ParameterPercentPredictedPost)
                    {
                        CreateParameterCell(parameter, preTrialCount + (isBestTest ? 4 : 6));
                    }

                    // %CHG is computed here for each best parameter that has a post counterpart
                    // with the same code. SingleOrDefault throws if the post list holds that code
                    // twice.
                    foreach (ParameterBestModel bestParameter in ViewModel.BestTrial.ParameterBest)
                    {
                        var bestPostParameter = ViewModel.BestPostTrial.ParameterBest.SingleOrDefault(p => p.Code == bestParameter.Code);
                        if (bestPostParameter != null)
                        {
                            double percentageValue = 0;
                            if (bestParameter.MeasuredValue > 0 && bestPostParameter.MeasuredValue > 0)
                            {
                                // The change is relative to the pre value and rounded to 2
                                // decimals. For example, pre 2.50 and post 2.80 give (0.30 / 2.50)
                                // * 100 = 12. It stays 0 unless both values are positive.
                                percentageValue = Math.Round((bestPostParameter.MeasuredValue - bestParameter.MeasuredValue) / bestParameter.MeasuredValue * 100, 2);
                            }

                            ParameterModel parameterModel = new ParameterModel
                            {
                                MeasuredValue = percentageValue,
                                Value = ParameterMappingProfile.GetParameterValue(percentageValue, MeasureUnitCode.Percent, true),
                                Code = bestParameter.Code,
                            };
                            CreateParameterCell(parameterModel, preTrialCount + (isBestTest? 5  : 8));
                        }
                    }

                    // With no pre columns, trials start after the summary block, at logical column
                    // 6 for BT or 9 otherwise.
                    if (!isPreTrialVisible || preTrialCount == 0)
                    {
                        currentColumn = defaultColumnNumber;
                    }
                }

                TableHelper.ResetHelper();
                int minimumPreBestIndexColumn = 0;
                int minimumPreBestIndex = 1000;

                int minimumPostBestIndexColumn = 0;
                int minimumPostBestIndex = 1000;

                foreach (TrialColumnViewModel trialViewModel in ViewModel.TrialModels.Where(t=> !t.Deleted))
                {
                    // In post sessions with pre trials hidden, pre trials are skipped without
                    // using a column.
                    if(ViewModel.IsPost && !isPreTrialVisible && !trialViewModel.IsPost) continue;
                        trialViewModel.TableViewModel = DataContext as ParametersTableViewModel;
                        TableHelper.TrialColumnViewModels.Add(trialViewModel);

                        TrialAndColumnValues.Add(currentColumn * 2, trialViewModel);

                        SpirometryResultsTableColumnHeader header = Headers.Single(h => h.Column == (currentColumn * 2));
                        header.TrialId = trialViewModel.Id;
                        header.TrialType = trialViewModel.TrialType;
                        header.DataContext = trialViewModel;
                        header.Table = this;

                        // A trial missing from the session is logged, and its header text, click
                        // handler, star and cells are skipped.
                        if (((Session)ViewModel.Model).Trials.SingleOrDefault(t => t.Id == trialViewModel.Id) == null) {
                            ValneviaLogger.WriteErrorLog($"SpirometryResultsTable.AddTrialsColumns: No trial found for id: {trialViewModel.Id}");
                            continue;
                        }

                        header.Text = ((Session)ViewModel.Model).Trials.Single(t => t.Id == trialViewModel.Id).DateAndTime.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.LongTimePattern);

                        BestResultSelection headerBest = SummaryHeaders.Single(h => Grid.GetColumn(h) == currentColumn * 2);
                        if (!isBestTest)
                        {
                            headerBest.MouseLeftButtonDown += (a, b) =>
                            {
                                AcceptabilityPopupViewModel acceptabilityPopupViewModel = DrataRaDependencyInjector.Instance.Resolve<AcceptabilityPopupViewModel>();
                                acceptabilityPopupViewModel.InitializeValues(trialViewModel.DeviceAtsStandard, trialViewModel.TrialAcceptability, trialViewModel.FvcAcceptability, trialViewModel.Fev1Acceptability, trialViewModel.QualityMessages, trialViewModel.QualityInstructions, trialViewModel.TrialType);
                                PopupUtility.ShowNewPopup(new Views.SpirometryExams.Results.Elements.Table.AcceptabilityPopup() { DataContext = acceptabilityPopupViewModel }, PopupType.GENERAL_POPUP);
                            };
                        } else {
                            // BT summary controls get no popup, and the arrow cursor is set on
                            // them.
                            headerBest.Cursor = Cursors.Arrow;
                        }

                        if (trialViewModel.IsPost)
                        {
                            // Post trials compete for the post star and the rest for the pre star.
                            // The sentinel and tie rules are the same as in the challenge layout.
                            if (trialViewModel.BestOrder < minimumPostBestIndex)
                            {
                                minimumPostBestIndex = trialViewModel.BestOrder;
                                minimumPostBestIndexColumn = currentColumn * 2;
                            }
                        }
                        else if (trialViewModel.BestOrder < minimumPreBestIndex)
                        {
                            minimumPreBestIndex = trialViewModel.BestOrder;
                            minimumPreBestIndexColumn = currentColumn * 2;
                        }

                        foreach (ParameterModel parameter in trialViewModel.Parameters)
                        {
                            CreateParameterCell(parameter, currentColumn, trialViewModel.Id);
                        }

                        currentColumn++;

                        // After the last pre column the next trial jumps over the summary block.
                        // For example, non-BT with 3 pre trials: after the third, currentColumn is
                        // 8 = 5 + 3, and adding 4 gives 12, the first post column.
                        if (isPreTrialVisible && currentColumn == defaultParameterCount+preTrialCount)
                            currentColumn += isBestTest ? 3 : 4;
                }

                if (minimumPreBestIndex != 1000)
                {
                    TextBlock star = SummaryHeaders.Single(h => Grid.GetColumn(h) == minimumPreBestIndexColumn).star;
                    star.Visibility = Visibility.Visible;
                }

                if (minimumPostBestIndex != 1000)
                {
                    TextBlock star = SummaryHeaders.Single(h => Grid.GetColumn(h) == minimumPostBestIndexColumn).star;
                    star.Visibility = Visibility.Visible;
                }

                // Same gap pass as in the challenge layout: real-parameter rows without a cell get
                // a "-" placeholder tied to the column's trial, if any.
                var parameters = AllCells.ToList();

                for (int column = 0; column < parameterGrid.ColumnDefinitions.Count; column += 2)
                {
                    for (int row = 0; row < parameterGrid.RowDefinitions.Count && row < ViewModel.ParametersOrderedList.Count; row++)
                    {
                        //Checks if there's already a cell in the grid
                        if (parameters.Any(cell => cell.Row == row && cell.Column == column))
                            continue;

                        var trialId = TrialAndColumnValues.ContainsKey(column) ? TrialAndColumnValues[column].Id : 0;
                            
                        ParameterModel parameter = new ParameterModel
                        {
                            Value = "-",
                            TrialId = trialId,
                            Disabled = TrialAndColumnValues.ContainsKey(column) && TrialAndColumnValues[column].Disabled
                        };
                        var table = CreateParameterTableCell(parameter, trialId);
                        AddCellToGrid(table, row, column);
                    }
                }

                if (UserService.Instance.GetBooleanSetting(SyviVia.Enums.SettingKey.Show_Best_Values))
                {
                    HighlightBestParameters(true, isPreTrialVisible);
                }
            }

            // In a new session count is the default column number, so the empty grid still gets
            // its full width.
            ColumnNumber = count;
            bestGrid.Width = (ColumnWidth + SeparatorWidth) * count;
            columnHeaderGrid.Width = (ColumnWidth + SeparatorWidth) * count;
            parameterGrid.Width = (ColumnWidth + SeparatorWidth) * count;
        }
        /// <summary>
        /// Grows the table to fill the visible width and gives every empty data slot, including
        /// padding rows, a blank cell. Existing columns are kept, and a repeated call adds only
        /// what is still missing.
        /// </summary>
        private void AddEmptyColumns(double containerWidth)
        {
            if (ViewModel == null)
            {
                return;
            }

            int columnCount = ColumnNumber;
            var listParams = AllCells.ToList();

            if (containerWidth > 0)
            {
                // How many 71-pixel columns fit beside the row headers, truncated. For example,
                // (1000 - 200) / 71 = 11.27 gives 11.
                columnCount = (int)((containerWidth - parametersHeaderGrid.ActualWidth) / ColumnWidth);
            }

            // The result is never below the per-type minimum. For example, max(11, 9) * 2 = 22
            // grid columns for a non-BT table.
            int finalColumnCount = Math.Max(columnCount, this.ViewModel.TrialType == TrialTypeCode.BT ? defaultColumnNumber : defaultColumnNumberV2) * 2;

            for (int column = 0; column < finalColumnCount; column += 1)
            {
                // Only indices past the current column count are created. Earlier columns are
                // still visited so that their gaps get filled.
                if (column >= parameterGrid.ColumnDefinitions.Count)
                {
                    AddColumn();

                    if (column % 2 == 1)
                    {
                        // Each new separator completes a new logical column, so ColumnNumber grows
                        // once per appended pair.
                        ColumnNumber++;
                        AddVerticalSeparators(column);
                        continue;
                    }

                    SpirometryResultsTableColumnHeader header = new SpirometryResultsTableColumnHeader();

                    Grid.SetColumn(header, column);
                    columnHeaderGrid.Children.Add(header);
                }

                // Every even column, old or new, is scanned up to RowNumber. Unlike the build gap
                // pass, this also fills padding rows.
                if (column % 2 == 0)
                {
                    for (int row = 0; row < parameterGrid.RowDefinitions.Count && row < RowNumber; row++)
                    {
                        //Checks if there's already a cell in the grid
                        if (listParams.Any(cell => cell.Row == row && cell.Column == column))
                            continue;

                        var parameter = new TableCell();

                        AddCellToGrid(parameter, row, column);
                    }
                }
            }

            // Widths use the possibly enlarged ColumnNumber so the three grids stay the same
            // width.
            bestGrid.Width = (ColumnWidth + SeparatorWidth) * ColumnNumber;
            columnHeaderGrid.Width = (ColumnWidth + SeparatorWidth) * ColumnNumber;
            parameterGrid.Width = (ColumnWidth + SeparatorWidth) * ColumnNumber;
        }

        /// <summary>
        /// column is a logical index and is doubled to reach the grid column. The parameter is
        /// placed only if its code has a row and its Value is not the string "0". Value must be
        /// non-null here.
        /// </summary>
        private void CreateParameterCell(ParameterModel parameter, int column, int trialId = 0)
        {
            if (CodeAndRowValues.Values.Contains(parameter.Code) && !parameter.Value.Equals("0"))
            {
                // First takes the lowest-keyed row if a code appears in several rows.
                int rowIndex = CodeAndRowValues.First(cr => cr.Value == parameter.Code).Key;
                TableCell parameterCell = CreateParameterTableCell(parameter, trialId);
                AddCellToGrid(parameterCell, rowIndex, column * 2);
            }
        }

        private TableCell CreateParameterTableCell(ParameterModel parameter, int trialId)
        {
            // The cell binds to the parameter and keeps a reference to this table and the owning
            // trial id.
            TableCell cell = new TableCell()
            {
                DataContext = parameter,
                Table = this,
                TrialId = trialId
            };

            // Style comes from the resources of the element named table.
            cell.ParameterText.Style = (Style)table.FindResource("parameterValueStyle");
            return cell;
        }

        private void AddCellToGrid(BaseTableCell cell, int row, int column)
        {
            Grid.SetColumn(cell, column);
            Grid.SetRow(cell, row);
            parameterGrid.Children.Add(cell);
        }
        /// <summary>
        /// Adds one star-sized column to each of the three horizontal grids at once, so their
        /// indices stay aligned. rowHeadersGrid has no columns added.
        /// </summary>
        private void AddColumn()
        {
            ColumnDefinition headerTest = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition columnHeader = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            ColumnDefinition body = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };

            bestGrid.ColumnDefinitions.Add(headerTest);
            columnHeaderGrid.ColumnDefinitions.Add(columnHeader);
            parameterGrid.ColumnDefinitions.Add(body);
        }
        /// <summary>
        /// rowIndex must equal the current row count, because it indexes the definition just added.
        /// Rows are added only to parameterGrid.
        /// </summary>
        private void AddRows(int rowIndex, int columnIndex)
        {
            parameterGrid.RowDefinitions.Add(new RowDefinition());
            parameterGrid.RowDefinitions[rowIndex].Height = new GridLength(RowHeight);
        }
        /// <summary>
        /// The summary grid only gets a narrow column. The header and parameter grids also get a
        /// visible separator rectangle.
        /// </summary>
        private void AddVerticalSeparators(int index)
        {
            bestGrid.ColumnDefinitions[index].Width = new GridLength(SeparatorWidth);
            AddVerticalSeparator(columnHeaderGrid, index);
            AddVerticalSeparator(parameterGrid, index);
        }
        private void AddVerticalSeparator(Grid grid, int columnIndex)
        {
            Rectangle separator = new Rectangle
            {
                Style = (Style)table.FindResource("separatorStyle")
            };

            Grid.SetColumn(separator, columnIndex);
            // Fixes the separator column at 1 pixel, overriding the star width given by AddColumn.
            grid.ColumnDefinitions[columnIndex].Width = new GridLength(SeparatorWidth, GridUnitType.Pixel);
            grid.Children.Add(separator);
        }
        private void MainScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The row header viewer's height follows the main viewport so both show the same rows.
            if (e.ViewportHeightChange != 0)
            {
                rowHeaderScrollView.MaxHeight = e.ViewportHeight;
            }

            // Main scrolling drives the row headers vertically and the column headers and summary
            // row horizontally.
            rowHeaderScrollView.ScrollToVerticalOffset(e.VerticalOffset);
            columnHeaderScrollView.ScrollToHorizontalOffset(e.HorizontalOffset);
            bestScrollViewer.ScrollToHorizontalOffset(e.HorizontalOffset);
        }
        private void RowHeaderScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Scrolling the row headers moves the main area vertically, the reverse of
            // MainScrollChanged.
            mainScrollViewer.ScrollToVerticalOffset(e.VerticalOffset);
        }

        private void ParametersTable_MouseLeave(object sender, MouseEventArgs e)
        {
            // Clears hover state on every cell once the pointer leaves the cell grid.
            foreach (BaseTableCell cell in AllCells)
            {
                cell.HideMouseOver();
            }
        }

        private void ParametersTable_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any DataContext that is not a ParametersTableViewModel is ignored and leaves the
            // current table as it is.
            if (e.NewValue is ParametersTableViewModel model)
            {
                // The grids are cleared only if a previous model built them. The first assignment
                // builds into empty grids.
                if (ViewModel != null)
                {
                    ResetTable();
                }

                ViewModel = model;
                // The maps are replaced before building because BuildTable adds to them with
                // Dictionary.Add.
                CodeAndRowValues = new Dictionary<int, ParameterCode>();
                TrialAndColumnValues = new Dictionary<int, TrialColumnViewModel>();
                BuildTable();
            }
        }

        /// <summary>
        /// Clears children, columns and rows of all four grids. The dictionaries and TableHelper
        /// are reset by the caller and by the build methods.
        /// </summary>
        private void ResetTable()
        {
            ClearGridContent(bestGrid);
            ClearGridContent(columnHeaderGrid);
            ClearGridContent(parameterGrid);
            ClearGridContent(rowHeadersGrid);
        }

        private void ClearGridContent(Grid grid)
        {
            grid.Children?.Clear();
            grid.ColumnDefinitions?.Clear();
            grid.RowDefinitions?.Clear();
        }

        /// <summary>
        /// Highlights trial cells whose value equals the best value for their row. Post and
        /// challenge sessions check post trials, plus pre trials when showPre is set, and other
        /// sessions check pre trials only.
        /// </summary>
        private void HighlightBestParameters(bool shouldHighlight, bool showPre)
        {
            List<PrePostTrialCode> preAndPostCodes = new List<PrePostTrialCode>();

            if (ViewModel.IsPost || ViewModel.IsBronchoChall) {
                preAndPostCodes.Add(PrePostTrialCode.Post);
                if(showPre) preAndPostCodes.Add(PrePostTrialCode.Pre);
            }
            else {
                preAndPostCodes.Add(PrePostTrialCode.Pre);
            }
                

            foreach (PrePostTrialCode code in preAndPostCodes)
            {
                IEnumerable<ParameterModel> bestParameters;

                // Post best values are compared with post-trial columns and pre best values with
                // pre-trial columns, matched through each trial's PrePostTrial.
                if (code == PrePostTrialCode.Post)
                {
                    bestParameters = ViewModel.BestPostTrial.ParameterBest;
                }
                else
                {
                    bestParameters = ViewModel.BestTrial.ParameterBest;
                }

                foreach (ParameterModel parameter in bestParameters)
                {
                    if (CodeAndRowValues.Any(cr => cr.Value == parameter.Code))
                    {
                        // Single throws if the same code was mapped to more than one row.
                        var row = CodeAndRowValues.Single(cr => cr.Value == parameter.Code).Key;

                        AllCells.OfType<TableCell>()
                            .Where(c => TrialAndColumnValues.ContainsKey(c.Column)
                                     && !TrialAndColumnValues[c.Column].Disabled
                                     && TrialAndColumnValues[c.Column].PrePostTrial == code)
                            .Where(c =>
                            {
                                // Exact double equality, excluding zero. For example, with a best
                                // FEV1 of 3.12, every enabled matching trial cell in the FEV1 row
                                // showing 3.12 is highlighted, so ties mark several cells.
                                if (c.Row == row && c.DataContext is ParameterModel m && m.MeasuredValue == parameter.MeasuredValue && m.MeasuredValue != 0)
                                {
                                    return true;
                                }

                                return false;
                            })
                            .ToList()
                            .ForEach(c => c.ChangeHighlighted(shouldHighlight));
                    }
                }
            }
        }

        private void ShowParameterCustomizationPopup(object sender, MouseButtonEventArgs e)
        {
            // The popup receives the DataContext's trial type and the current model.
            PopupUtility.ShowNewPopup(new ParameterCustomizationPopup((DataContext as ParametersTableViewModel).TrialType, ViewModel.Model), PopupType.CENTER_WINDOW);
        }
    }
}
