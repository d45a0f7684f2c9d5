// The usage report sent to the maker's web API when the user takes part in the improvement programme: version, PC,
// interpretation authors of the customization, database size, country and program id.
using System.Globalization;
using System.IO;
using IxvaNia.V4;
using SyviVia;
using SyviVia.Enums;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Services.Startup;

namespace DrataRa.Helpers.Services
{
    internal static class AnalyticsService
    {
        internal static Task<AnalyticsRequestV4> GenerateAnalyticsRequestV4() => Task.Run(() =>
        {
            var systemInfo = new SystemInfoService().GetSystemInfo();
            var settings = CustomizationService.Instance.CustomFileObject?.Settings;
            return new AnalyticsRequestV4
            {
                PrimaryAuthor = settings?.PrimaryAuthor,
                SecondaryAuthor = settings?.SecondaryAuthor,
                SoftwareVersion = VersionUtility.ProductVersionComplete(),
                OS = systemInfo.OperatingSystem,
                SystemModel = systemInfo.SystemModel,
                DbSizeInMB = GetLocalDbSizeInMB(),
                CountryISO = RegionInfo.CurrentRegion.ThreeLetterISORegionName,
                ProgramId = SettingService.GetString(SettingKey.Program_Id_For_Activation) ?? string.Empty
            };
        });

        // -1 (unknown) for the network database
        private static int GetLocalDbSizeInMB()
        {
            if (StartupConfigurationService.IsNetVersion() || !File.Exists(ValneviaDbContext.DbFileNameAndPath))
            {
                return -1;
            }
            return (int)(new FileInfo(ValneviaDbContext.DbFileNameAndPath).Length / (1024 * 1024));
        }
    }
}
