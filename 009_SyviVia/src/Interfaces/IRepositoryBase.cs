/*
 * Disposable repository whose ValneviaDbContext callers can both read and replace.
 */
using System;

namespace SyviVia.Interfaces
{
    public interface IRepositoryBase : IDisposable
    {
        ValneviaDbContext DbContext { get; set; }
    }
}
