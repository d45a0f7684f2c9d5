/*
 * Export contract with progress and end events, plus matching raiser methods; disposable.
 */
using System;
using DrataRa.Models.EventArgs;

namespace DrataRa.Interfaces.UnitsOfWork;

internal interface IFileExportUnitOfWork: IDisposable
{
    void OnProgress(ExportEventArgs e);

    void OnExportingFailOver(ExportProcessEndEventArgs e);

    event EventHandler<ExportEventArgs> Progress;

    event EventHandler<ExportProcessEndEventArgs> ExportingEnd;
}
