/*
 * Gives typed access to colours and brushes stored in the application's resource dictionary,
 * looked up by string key. Every property does a fresh lookup on each read, with no caching, so a
 * resource replaced through SetResource is seen by the next read. Application.Current must exist
 * when any member is used. Property names do not always match their keys, so the key string is the
 * one that counts.
 */
using System.Windows;
using System.Windows.Media;

namespace DrataRa.Views;

public static class ResourcesUtility
{
    /// <summary>
    /// The only value-type lookup. If the key is missing the indexer yields null, and unboxing null
    /// to Color throws instead of returning a default.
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
    /// WhiteBrush reads the BackgroundBrush key and BlackBrush reads ForegroundBrush, so they
    /// return whatever those theme resources hold.
    /// </summary>
    public static Brush WhiteBrush => GetResource<Brush>("BackgroundBrush");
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
    /// Uses the ResourceDictionary indexer, which also searches merged dictionaries and returns
    /// null for an unknown key. For a reference type such as Brush a missing key gives null, and a
    /// resource of the wrong type throws InvalidCastException.
    /// </summary>
    public static T GetResource<T>(string resourceName)
    {
        return (T)Application.Current.Resources[resourceName];
    }

    /// <summary>
    /// Untyped lookup for callers that test the type themselves. A missing key comes back as null.
    /// </summary>
    public static object GetResource(string resourceName)
    {
        return Application.Current.Resources[resourceName];
    }

    /// <summary>
    /// Adds the key or overwrites it at application level. Later reads through the properties above
    /// see the new value, but a brush a caller already holds does not change.
    /// </summary>
    public static void SetResource<T>(string resourceName, T value)
    {
        Application.Current.Resources[resourceName] = value;
    }

    /// <summary>
    /// Works only for solid-colour resources. Any other Brush type stored under the name throws
    /// InvalidCastException.
    /// </summary>
    public static SolidColorBrush GetBrush(string name)
    {
        return GetResource<SolidColorBrush>(name);
    }
}
