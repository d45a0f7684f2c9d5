using System;
using System.Collections.Generic;
using SyviVia.Interfaces;
using BradeRio;
using DrataRa.ViewModels;

namespace DrataRa.Interfaces.UnitsOfWork;

internal interface IExportUnitOfWork : IBaseDesertUnitOfWork
{
    List<Tuple<int, string>> Groups { get; }

    List<ExportPatientItemViewModel> Patients { get; }

    /// <summary>
    /// Returns the min and max values for dates and set to null if none available
    /// </summary>
    Tuple<DateTime?, DateTime?> MinMax { get; }

    List<Session> Sessions { get; }

}
