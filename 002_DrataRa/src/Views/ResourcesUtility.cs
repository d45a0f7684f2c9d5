/*
 * Exposes the application's theme colours and brushes as static properties, each looked up by key
 * in Application.Current.Resources every time it is read, so nothing is cached here. Because every
 * read goes through GetResource, a value replaced in the application dictionary (for example
 * through SetResource) is returned by the next read of any property using that key. A key that is
 * absent makes the dictionary indexer return null: brush properties then yield null, while
 * FirstBlueColor, whose type is a value type, throws on unboxing. A stored value of another type
 * makes the cast throw InvalidCastException.
 */
using System.Windows;
using System.Windows.Media;

namespace DrataRa.Views;

public static class ResourcesUtility
{
    /// <summary>
    /// The only value-type property here, so a missing "firstBlue" key throws instead of returning
    /// null.
    /// </summary>
    public static Color FirstBlueColor => GetResource<Color>("firstBlue");

    public static Brush FirstBlueBrush => GetResource<Brush>("firstBlueBrush");

    public static Brush SecondBlueBrush => GetResource<Brush>("secondBlueBrush");

    public static Brush ThirdBlueBrush => GetResource<Brush>("thirdBlueBrush");

    public static Brush FifthBlueBrush => GetResource<Brush>("fifthBlueBrush");

    public static Brush FirstGrayBrush => GetResource<Brush>("firstGrayBrush");

    public static Brush SecondGrayBrush => GetResource<Brush>("secondGrayBrush");

    public static Brush ThirdGrayBrush => GetResource<Brush>("thirdGrayBrush");

    public static Brush FourthGrayBrush => GetResource<Brush>("fourthGrayBrush");

    public static Brush FifthGrayBrush => GetResource<Brush>("fifthGrayBrush");

    public static Brush SixthGrayBrush => GetResource<Brush>("sixthGrayBrush");

    public static Brush DarkGrayTextBrush => GetResource<Brush>("darkGrayTextBrush");

    public static Brush FirstRedBrush => GetResource<Brush>("firstRedBrush");

    public static Brush FirstGreenBrush => GetResource<Brush>("firstGreenBrush");

    public static Brush DarkGreenAcceptabilityBrush => GetResource<Brush>("DarkGreenAcceptabilityBrush");

    public static Brush DarkGreenAcceptabilityBrush10 => GetResource<Brush>("DarkGreenAcceptabilityBrush10");

    public static Brush FirstPinkBrush => GetResource<Brush>("firstPinkBrush");

    public static Brush FirstOrangeBrush => GetResource<Brush>("firstOrangeBrush");

    public static Brush MainBrush => GetResource<Brush>("mainBrush");

    public static Brush MainBackgroundBrush => GetResource<Brush>("MainBackgroundBrush");

    public static Brush TransparentBrush => GetResource<Brush>("TransparentBrush");

    /// <summary>
    /// The property name differs from its key: this reads "BackgroundBrush", so the brush follows
    /// whatever the theme stores there and need not be white.
    /// </summary>
    public static Brush WhiteBrush => GetResource<Brush>("BackgroundBrush");

    /// <summary>
    /// Reads "ForegroundBrush", not a key named after black.
    /// </summary>
    public static Brush BlackBrush => GetResource<Brush>("ForegroundBrush");

    public static Brush PrimaryBrush => GetResource<Brush>("PrimaryBrush");

    public static Brush SecondaryBrush => GetResource<Brush>("SecondaryBrush");

    public static Brush BroncoChallBrush => GetResource<Brush>("BroncoChallBrush");

    public static Brush TertiaryBrush => GetResource<Brush>("TertiaryBrush");

    public static Brush PrimaryDarkBrush => GetResource<Brush>("PrimaryDarkBrush");

    public static Brush SecondaryDarkBrush => GetResource<Brush>("SecondaryDarkBrush");

    public static Brush PrimaryBrush10 => GetResource<Brush>("PrimaryBrush10");

    public static Brush SecondaryBrush10 => GetResource<Brush>("SecondaryBrush10");

    public static Brush TertiaryBrush10 => GetResource<Brush>("TertiaryBrush10");

    public static Brush FirstSystemBrush => GetResource<Brush>("FirstSystemBrush");

    public static Brush SecondSystemBrush => GetResource<Brush>("SecondSystemBrush");

    public static Brush ThirdSystemBrush => GetResource<Brush>("ThirdSystemBrush");

    public static Brush FourthSystemBrush => GetResource<Brush>("FourthSystemBrush");

    public static Brush FifthSystemBrush => GetResource<Brush>("FifthSystemBrush");

    public static Brush FirstStatusBrush => GetResource<Brush>("FirstStatusBrush");

    public static Brush SecondStatusBrush => GetResource<Brush>("SecondStatusBrush");

    public static Brush ThirdStatusBrush => GetResource<Brush>("ThirdStatusBrush");

    public static Brush FourthStatusBrush => GetResource<Brush>("FourthStatusBrush");

    public static Brush FifthStatusBrush => GetResource<Brush>("FifthStatusBrush");

    public static Brush SixthStatusBrush => GetResource<Brush>("SixthStatusBrush");

    public static Brush FirstStatusBrush10 => GetResource<Brush>("FirstStatusBrush10");

    public static Brush SecondStatusBrush10 => GetResource<Brush>("SecondStatusBrush10");

    public static Brush ThirdStatusBrush10 => GetResource<Brush>("ThirdStatusBrush10");

    /// <summary>
    /// FVCColor1 to FVCColor8 read SpirometryCurveColor1Brush to SpirometryCurveColor8Brush,
    /// numbered one to one.
    /// </summary>
    public static Brush FVCColor1 => GetResource<Brush>("SpirometryCurveColor1Brush");

    public static Brush FVCColor2 => GetResource<Brush>("SpirometryCurveColor2Brush");

    public static Brush FVCColor3 => GetResource<Brush>("SpirometryCurveColor3Brush");

    public static Brush FVCColor4 => GetResource<Brush>("SpirometryCurveColor4Brush");

    public static Brush FVCColor5 => GetResource<Brush>("SpirometryCurveColor5Brush");

    public static Brush FVCColor6 => GetResource<Brush>("SpirometryCurveColor6Brush");

    public static Brush FVCColor7 => GetResource<Brush>("SpirometryCurveColor7Brush");

    public static Brush FVCColor8 => GetResource<Brush>("SpirometryCurveColor8Brush");

    public static Brush OximetryDesatShadowBrush => GetResource<Brush>("OximetryDesatShadowBrush");

    public static Brush OximetrySpo2Brush => GetResource<Brush>("OximetrySpo2Brush");

    /// <summary>
    /// Plain cast with no fallback: the caller must know the key exists and holds a T, because null
    /// cannot become a value type and a mismatched type throws.
    /// </summary>
    public static T GetResource<T>(string resourceName) => (T)Application.Current.Resources[resourceName];

    /// <summary>
    /// Untyped variant that returns whatever is stored, or null for a missing key, without a cast
    /// that could throw.
    /// </summary>
    public static object GetResource(string resourceName) => Application.Current.Resources[resourceName];

    /// <summary>
    /// The indexer adds the key if absent or overwrites it, and every property above reading that
    /// key returns the new value afterwards.
    /// </summary>
    public static void SetResource<T>(string resourceName, T value) => Application.Current.Resources[resourceName] = value;

    /// <summary>
    /// Needs a SolidColorBrush under the name; any other Brush subclass stored there throws
    /// InvalidCastException.
    /// </summary>
    public static SolidColorBrush GetBrush(string name) => GetResource<SolidColorBrush>(name);
}
