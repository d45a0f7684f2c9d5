using DrataRa.Models.Starutp;

namespace DrataRa.Interfaces.Models;

public interface IDDSConfigurations
{
    List<DDSConfigurationsItem> Configurations { get; set; }
}
