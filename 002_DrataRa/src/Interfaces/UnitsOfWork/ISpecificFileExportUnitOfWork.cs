/*
 * Adds an export of a list of sessions to the file export contract.
 */
using DrataRa.ViewModels;
using System.Collections.Generic;
using BradeRio;

namespace DrataRa.Interfaces.UnitsOfWork;

internal interface ISpecificFileExportUnitOfWork : IFileExportUnitOfWork
{
    void Export(ExportInfoViewModel exportInfo, List<Session> sessions);
}
