namespace ValneviaUtilities.WPF
{
    /// <summary>
    /// Chart axis a series is attached to (the int the chart controls take as "axes").
    /// </summary>
    public enum Axes
    {
        Top = 0,
        Bottom = 1,
        Left = 2,
        Right = 3
    }
}
