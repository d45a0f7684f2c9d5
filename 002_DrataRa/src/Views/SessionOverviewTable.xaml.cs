/*
 * Fills a XAML-defined Grid with parameter rows at runtime. Assigning ParameterRows removes the
 * cells and row definitions added earlier, then appends one Auto-height row per entry. Each row
 * holds five cells, plus three post cells when IsPreTable is false. Setting IsPreTable to true
 * removes the three post columns and their headers from the grid. IsPreTable is read only while
 * rows are being added, so rows built while it is still false already contain post cells.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DrataRa.Models.Archive;

namespace DrataRa.Views;

public partial class SessionOverviewTable : DesertUserControl
{
    /// <summary>
    /// Defaults to false. The callback acts only on a change to true, and switching back to false
    /// does not restore the removed columns.
    /// </summary>
    public static readonly DependencyProperty IsPreTableProperty = DependencyProperty.Register(
        "IsPreTable",
        typeof(bool),
        typeof(SessionOverviewTable),
        new PropertyMetadata(false, OnIsPreTableChanged));

    /// <summary>
    /// The callback rebuilds the table only when a different list is assigned. Adding to or
    /// removing from the current list raises no property change.
    /// </summary>
    public static readonly DependencyProperty ParameterRowsProperty = DependencyProperty.Register(
        "ParameterRows",
        typeof(List<SelectedPatientParameterRow>),
        typeof(SessionOverviewTable),
        new PropertyMetadata(new List<SelectedPatientParameterRow>(), OnParameterRowsChanged));

    /// <summary>
    /// These two lists track only the generated elements, so ClearParameters leaves the XAML header
    /// rows and cells untouched.
    /// </summary>
    private readonly List<UIElement> parameterCells = new();
    private readonly List<RowDefinition> parameterRowDefinitions = new();

    public SessionOverviewTable()
    {
        InitializeComponent();
    }

    public bool IsPreTable
    {
        get => (bool)GetValue(IsPreTableProperty);
        set => SetValue(IsPreTableProperty, value);
    }

    private static void OnIsPreTableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is SessionOverviewTable control)
        {
            // A change to false does nothing here.
            if (e.NewValue is bool isPreTable && isPreTable)
            {
                control.RemovePostColumns();
            }
        }
    }

    public List<SelectedPatientParameterRow> ParameterRows
    {
        get => (List<SelectedPatientParameterRow>)GetValue(ParameterRowsProperty);
        set => SetValue(ParameterRowsProperty, value);
    }

    private static void OnParameterRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is SessionOverviewTable control)
        {
            // Clearing first keeps repeated assignments from stacking rows. A null or non-list
            // value leaves the table with only its headers.
            control.ClearParameters();
            if (e.NewValue is List<SelectedPatientParameterRow> parameterRows)
            {
                for (var index = 0; index < parameterRows.Count; index++)
                {
                    var row = parameterRows[index];
                    // With three rows, only index 2 counts as last and gets the rounded bottom
                    // corners.
                    var isLastRow = index == parameterRows.Count - 1;
                    control.AddParameter(row, isLastRow);
                }
            }
        }
    }

    private void ClearParameters()
    {
        foreach (var cell in parameterCells)
        {
            mainGrid.Children.Remove(cell);
        }
        foreach (var rowDefinition in parameterRowDefinitions)
        {
            mainGrid.RowDefinitions.Remove(rowDefinition);
        }
        parameterCells.Clear();
        parameterRowDefinitions.Clear();
    }

    private void AddParameter(SelectedPatientParameterRow row, bool isLastRow)
    {
        // The new row goes after every existing row definition, so XAML header rows stay on top.
        // For example, with one header row the first parameter lands in row 1.
        var rowIndex = mainGrid.RowDefinitions.Count;

        var rowDefinition = new RowDefinition
        {
            Height = new GridLength(1, GridUnitType.Auto)
        };
        parameterRowDefinitions.Add(rowDefinition);
        mainGrid.RowDefinitions.Add(rowDefinition);

        var columnIndex = 0;
        var parameterNameCell = CreateGridCell(rowIndex, columnIndex++, row.Name);
        if (isLastRow)
        {
            // A radius of 8 on the bottom-left of the name cell rounds the table's lower-left
            // corner.
            parameterNameCell.CornerRadius = new CornerRadius(0, 0, 0, 8);
        }
        mainGrid.Children.Add(parameterNameCell);
        var predCell = CreateGridCell(rowIndex, columnIndex++, row.PredValue);
        mainGrid.Children.Add(predCell);
        var preCell = CreateGridCell(rowIndex, columnIndex++, row.PreValue);
        mainGrid.Children.Add(preCell);
        var prePercPredCell = CreateGridCell(rowIndex, columnIndex++, row.PrePercPredValue);
        mainGrid.Children.Add(prePercPredCell);
        var zScoreCell = CreateGridCell(rowIndex, columnIndex++, row.ZScoreValue);
        // The z-score cell takes the bottom-right rounding on the last row when that row's IsPost
        // is false.
        if (isLastRow && !row.IsPost)
        {
            zScoreCell.CornerRadius = new CornerRadius(0, 0, 8, 0);
        }
        mainGrid.Children.Add(zScoreCell);

        // The post cells occupy columns 5 to 7, continuing the running column counter.
        if (!IsPreTable)
        {
            var postCell = CreateGridCell(rowIndex, columnIndex++, row.PostValue);
            mainGrid.Children.Add(postCell);
            var postPercPredCell = CreateGridCell(rowIndex, columnIndex++, row.PostPercPredValue);
            mainGrid.Children.Add(postPercPredCell);
            var chgCell = CreateGridCell(rowIndex, columnIndex++, row.ChgValue);
            if (isLastRow)
            {
                chgCell.CornerRadius = new CornerRadius(0, 0, 8, 0);
            }
            mainGrid.Children.Add(chgCell);
        }
    }

    private Border CreateGridCell(int rowIndex, int columnIndex, string text)
    {
        var border = new Border
        {
            Style = (Style)Resources["cellBorderStyle"],
            Height = 30
        };

        // Only column 0 gets a left edge. Every other cell draws right and bottom edges, so
        // neighbouring cells share a single line.
        border.BorderThickness =
            columnIndex == 0 ? new Thickness(1, 0, 1, 1) : new Thickness(0, 0, 1, 1);

        border.Child = new TextBlock
        {
            Style = (Style)Resources["cellContentTextStyle"],
            HorizontalAlignment = columnIndex == 0 ? HorizontalAlignment.Left : HorizontalAlignment.Center,
            Margin = columnIndex == 0 ? new Thickness(13, 0, 13, 0) : new Thickness(0),
            Text = text
        };

        Grid.SetRow(border, rowIndex);
        Grid.SetColumn(border, columnIndex);
        // Every cell is registered here so ClearParameters can remove it later.
        parameterCells.Add(border);
        return border;
    }

    private void RemovePostColumns()
    {
        mainGrid.ColumnDefinitions.Remove(bestPostColumnDefinition);
        mainGrid.ColumnDefinitions.Remove(postPercPredColumnDefinition);
        mainGrid.ColumnDefinitions.Remove(chgColumnDefinition);

        mainGrid.Children.Remove(bestPostHeaderBorder);
        mainGrid.Children.Remove(postPercPredHeaderBorder);
        mainGrid.Children.Remove(chgHeaderBorder);

        // With the post columns gone, the z-score header is the rightmost, so it takes the
        // top-right rounding.
        zScoreHeaderBorder.CornerRadius = new CornerRadius(0, 8, 0, 0);
    }
}
