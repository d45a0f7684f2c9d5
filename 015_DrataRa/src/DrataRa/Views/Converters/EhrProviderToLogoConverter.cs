using System.Windows;
using GaltaTia.Enums;

namespace DrataRa.Views.Converters;

public class EhrProviderToLogoConverter : BaseResourceConverter<ValneviaSupportedProvider?>
{
    public override string GetResourceName(ValneviaSupportedProvider? value, string parameter) =>
        value switch
        {
            ValneviaSupportedProvider.AthenaHealth => "AthenaHealthLogoSVG",
            ValneviaSupportedProvider.Cerner => "CernerLogoSVG",
            ValneviaSupportedProvider.Epic => "EpicLogoSVG",
            ValneviaSupportedProvider.GeneralElectricHealth => "GeneralElectricHealthLogoSVG",
            ValneviaSupportedProvider.AllScripts => "AllScriptsLogoSVG",
            ValneviaSupportedProvider.EClinicalWorks => "EClinicalWorksLogoSVG",
            ValneviaSupportedProvider.Omron => "OmronLogoSVG",
            _ => "DefaultEhrLogo"
        };
}
