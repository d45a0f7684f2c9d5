/*
 * Gathers one shared instance of each value converter as static members, so every binding that
 * names a member uses the same instance. Members written with => forward to the matching member of
 * the utilities library's Converters class and read it again on every access. Members written with
 * = copy a reference once, when this class is first initialized. The rest create this program's
 * own instances at that time. A converter held here serves many bindings at once, so any state it
 * keeps is shared by all of them.
 */
using ValneviaUtilities.Views.Converters;
using System.Windows.Controls;

namespace DrataRa.Views.Converters;

public static class Converters
{
    /// <summary>
    /// Because this is a property, each read returns whatever the library member holds at that
    /// moment.
    /// </summary>
    public static BooleanToVisibilityConverter booleanToVisibilityConverter => 
        ValneviaUtilities.Views.Converters.Converters.booleanToVisibilityConverter;

    /// <summary>
    /// This field takes the library's instance once, at type initialization, so later changes to
    /// the library member are not seen here. It is not readonly, so any code can reassign it.
    /// </summary>
    public static BooleanToInvertedVisibilityConverter booleanToInvertedVisibilityConverter =
        ValneviaUtilities.Views.Converters.Converters.booleanToInvertedVisibilityConverter;

    public static BooleanToHiddenVisibilityConverter booleanToHiddenVisibilityConverter =
        ValneviaUtilities.Views.Converters.Converters.booleanToHiddenVisibilityConverter;

    public static NullToVisibilityConverter nullToVisibilityConverter => 
        ValneviaUtilities.Views.Converters.Converters.nullToVisibilityConverter;

    public static NotNullToVisibilityConverter notNullToVisibilityConverter => 
        ValneviaUtilities.Views.Converters.Converters.notNullToVisibilityConverter;

    public static StringEmptyOrNullToVisibilityConverter stringEmptyOrNullToVisibilityConverter => 
        ValneviaUtilities.Views.Converters.Converters.stringEmptyOrNullToVisibilityConverter;

    public static StringNotEmptyNorNullToVisibilityConverter stringNotEmptyNorNullToVisibilityConverter => 
        ValneviaUtilities.Views.Converters.Converters.stringNotEmptyNorNullToVisibilityConverter;

    /// <summary>
    /// From here on, each converter is created in this class, once, when the class is initialized.
    /// </summary>
    public static IsLessThanConverter isLessThanConverter = new();

    public static IsGreaterThanConverter isGreaterThanConverter = new();

    public static BoolToHeightConverter boolToHeightConverter = new();

    public static BoolToGridRowHeightConverter booleanoGridRowHeightConverter = new();

    public static DoubleToTicknessConverter doubleToTicknessConverter = new();

    public static NotesConverter notesConverter = new();

    public static BoolToDoubleButtonValueConverter boolToDoubleButtonValueConverter = new();

    public static BoolToVisibilityConverter boolToVisibilityConverter = new();

    public static PathToCachedImageConverter pathToCachedImageConverter = new();

    /// <summary>
    /// One instance serves every binding; its Convert keeps nothing between calls.
    /// </summary>
    public static ByteArrayToBitmapImageConverter byteArrayToBitmapImageConverter = new();

    public static BoolToForegroundColorConverter boolToForegroundColorConverter = new();

    public static EmptyStringToVisibilityConverter emptyStringToVisibilityConverter = new();

    public static StringToImageSourceConverter stringToImageSourceConverter = new();
    
    public static DecimalsToText decimalsToText = new();

    public static BoolsToBrushConverter boolsToBrushConverter = new();

    public static WizardStepToVisibility wizardStepToVisibility = new();

    public static DatesToBoolConverter datesToBoolConverter = new();

    /// <summary>
    /// The member name differs from its type name, and bindings must use the member name.
    /// </summary>
    public static TurbineNameLocalizeedConverter turbineNameConverter = new();

    public static TurbineTypeToBitmapConverter turbineTypeToBitmapConverter = new();
    
    public static TurbineTypeRfidToBitmapConverter turbineTypeRfidToBitmapConverter = new();

    public static BoolToCursorConverter boolToCursorConverter = new();

    public static EhrProviderToLogoConverter ehrProviderToLogoConverter = new();

    public static BoolToBackgroundSelectedColorConverter boolToBackgroundSelectedColorConverter = new ();

    public static BooleanToInverseBoolConverter booleanToInverseBoolConverter = new();

    public static BoolToSelectForegroundColorConverter boolToSelectForegroundColorConverter = new ();

    /// <summary>
    /// These readonly fields cannot be reassigned after initialization, unlike the writable static
    /// fields above.
    /// </summary>
    public static readonly StringNullOrEmptyToInvertedBooleanConverter stringNullOrEmptyToInvertedBooleanConverter = new();
    public static readonly StringNullOrEmptyToBooleanConverter stringNullOrEmptyToBooleanConverter = new();
    public static readonly StringToUpperConverter stringToUpperConverter = new();
    /// <summary>
    /// This instance caches the decimal separator on its first ConvertBack, so every binding
    /// through it keeps using the separator seen at that time.
    /// </summary>
    public static readonly FloatToStringConverter floatToStringConverter = new();
    public static readonly PercentageToDoubleConverter percentageToDoubleConverter = new();
    public static readonly PercentageToMarginConverter percentageToMarginConverter = new();
    public static readonly StringToResourceConverter stringToResourceConverter = new();
    public static readonly EmptyListToVisibilityConverter emptyListToVisibilityConverter = new();
    public static readonly EnumToVisibilityConverter enumToVisibilityConverter = new();
    public static readonly EnumToHiddenVisibilityConverter enumToHiddenVisibilityConverter = new();
    public static readonly GenderToBrushColorConvert genderToBrushColorConvert = new();
    public static readonly SessionTypeToTestListColorConverter sessionTypeToTestListColorConverter = new();
    public static readonly SessionTypeToLocalizedStringConverter sessionTypeToLocalizedStringConverter = new();
    public static readonly RadioBoolToToIntConverter radioBoolToToIntConverter = new();
    public static readonly BooleanToInvertedBoolean booleanToInvertedBoolean = new();
    public static readonly CenterTooltipConverter centerTooltipConverter = new();
}
