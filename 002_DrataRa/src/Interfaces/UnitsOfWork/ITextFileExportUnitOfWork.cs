/*
 * Declares an internal exporter that turns export settings and a list of sessions into a single
 * string.
 */
using System.Collections.Generic;
using BradeRio;
using DrataRa.ViewModels;

namespace DrataRa.Interfaces.UnitsOfWork
{
    internal interface ITextFileExportUnitOfWork : IFileExportUnitOfWork
    {
        string Export(ExportInfoViewModel exportInfo, List<Session> sessions);
    }
}
