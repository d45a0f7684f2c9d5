/*
 * Lists all global settings and saves one, with a flag that chooses whether the save is logged.
 */
using SyviVia.AdditionalModels;
using SyviVia.Interfaces;
using SyviVia.Model;
using System.Collections.Generic;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork
{
    public interface IGlobalSettingUnitOfWork : IBaseDesertUnitOfWork
    {
        List<GlobalSetting> GetAllGlobalSettings();
        SaveActionResult SaveSetting(GlobalSetting globalSetting, bool writeLog);
    }
}
