/*
 * Maps a nullable provider enum value to the key of its logo resource, which the base class then
 * looks up in the application resources.
 */
using System.Windows;
using GaltaTia.Enums;

namespace DrataRa.Views.Converters;

public class EhrProviderToLogoConverter : BaseResourceConverter<ValneviaSupportedProvider?>
{
    /// <summary>
    /// Each listed provider has its own key. Null and any unlisted value fall to the default logo
    /// key, so a lookup is always made.
    /// </summary>
    public override string GetResourceName(ValneviaSupportedProvider? value, string parameter) =>
        value switch
        {
            ValneviaSupportedProvider.ATHENA_HEALTH => "AthenaHealthLogoSVG",
            ValneviaSupportedProvider.CERNER => "CernerLogoSVG",
            ValneviaSupportedProvider.EPIC => "EpicLogoSVG",
            ValneviaSupportedProvider.GENERAL_ELECTRIC_HEALTH => "GeneralElectricHealthLogoSVG",
            ValneviaSupportedProvider.ALL_SCRIPTS => "AllScriptsLogoSVG",
            ValneviaSupportedProvider.ECLINICALWORKS => "EClinicalWorksLogoSVG",
            ValneviaSupportedProvider.OMRON_CHINA => "OmronLogoSVG",
            _ => "DefaultEhrLogo"
        };
}
