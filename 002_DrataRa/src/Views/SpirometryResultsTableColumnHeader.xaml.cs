// Column header of the spirometry results table: the trial's time or the column title, with the colour square of its curve.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BradeRio;

namespace DrataRa.Views;

public partial class SpirometryResultsTableColumnHeader : DesertUserControl
{
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text), typeof(string), typeof(SpirometryResultsTableColumnHeader), new PropertyMetadata(""));

    public static readonly DependencyProperty IsColorUsedProperty = DependencyProperty.Register(
        nameof(IsColorUsed), typeof(bool), typeof(SpirometryResultsTableColumnHeader), new PropertyMetadata(false));

    public static readonly DependencyProperty RectangleBrushProperty = DependencyProperty.Register(
        nameof(RectangleBrush), typeof(Brush), typeof(SpirometryResultsTableColumnHeader), new PropertyMetadata(Brushes.Transparent));

    public SpirometryResultsTableColumnHeader()
    {
        InitializeComponent();
    }

    public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    public bool IsColorUsed { get => (bool)GetValue(IsColorUsedProperty); set => SetValue(IsColorUsedProperty, value); }
    public Brush RectangleBrush { get => (Brush)GetValue(RectangleBrushProperty); set => SetValue(RectangleBrushProperty, value); }

    public int TrialId { get; set; }
    public TrialTypeCode TrialType { get; set; }
    public SpirometryResultsTable Table { get; set; }

    /// <summary>The grid column the header stands in.</summary>
    public int Column => Grid.GetColumn(this);

    /// <summary>Highlights the header with the column it heads, as the table's cells do.</summary>
    internal void Select() => Background = ResourcesUtility.FirstSystemBrush;

    internal void Deselect() => Background = Brushes.Transparent;
}
