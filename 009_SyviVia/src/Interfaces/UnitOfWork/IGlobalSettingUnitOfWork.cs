/*
 * Lists and saves GlobalSetting records synchronously; SaveSetting's writeLog has no default
 * value.
 */
using SyviVia.AdditionalModels;
using SyviVia.Model;
using System.Collections.Generic;

namespace SyviVia.Interfaces.UnitOfWork
{
    public interface IGlobalSettingUnitOfWork : IUnitOfWork
    {
        List<GlobalSetting> GetAllGlobalSettings();

        SaveActionResult SaveSetting(GlobalSetting globalSetting, bool writeLog);
    }
}
