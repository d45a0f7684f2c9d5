// Converts colours to and from their "#AARRGGBB" text, as the oximetry phases store them.
using System.Globalization;
using System.Windows.Media;

namespace ValneviaWpfUtilities.Services;

public static class ColorsUtility
{
    /// <summary>The colour of a "#AARRGGBB" or "#RRGGBB" text (the '#' may be left out); null when the text is no colour.</summary>
    public static Color? HexToRgbColor(string hex)
    {
        if (string.IsNullOrWhiteSpace(hex))
            return null;

        string digits = hex.Trim().TrimStart('#');
        if (digits.Length == 6)
            digits = "FF" + digits;

        if (digits.Length != 8 || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb))
            return null;

        return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
    }

    /// <summary>The "#AARRGGBB" text of a colour.</summary>
    public static string ColorToString(Color color) => $"#{color.A:X2}{color.R:X2}{color.G:X2}{color.B:X2}";
}
