/*
 * Empty marker interface; it only inherits IDisposable.
 */
using System;

namespace SyviVia.Interfaces
{
    public interface IBaseUnitOfWork : IDisposable
    {
    }
}
