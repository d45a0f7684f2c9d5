// Shared instances of the visibility converters.
using System.Windows.Controls;

namespace ValneviaUtilities.Views.Converters;

public static class Converters
{
    public static readonly BooleanToVisibilityConverter booleanToVisibilityConverter = new();
    public static readonly BooleanToInvertedVisibilityConverter booleanToInvertedVisibilityConverter = new();
    public static readonly BooleanToHiddenVisibilityConverter booleanToHiddenVisibilityConverter = new();
    public static readonly NullToVisibilityConverter nullToVisibilityConverter = new();
    public static readonly NotNullToVisibilityConverter notNullToVisibilityConverter = new();
    public static readonly StringEmptyOrNullToVisibilityConverter stringEmptyOrNullToVisibilityConverter = new();
    public static readonly StringNotEmptyNorNullToVisibilityConverter stringNotEmptyNorNullToVisibilityConverter = new();
}
