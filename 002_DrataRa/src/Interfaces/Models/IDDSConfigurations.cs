/*
 * Exposes a settable list of DDS configuration items.
 */
using DrataRa.Models.Startup;

namespace DrataRa.Interfaces.Models;

public interface IDDSConfigurations
{
    List<DDSConfigurationsItem> Configurations { get; set; }
}
