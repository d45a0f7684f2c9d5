/*
 * Abstract service locator: a container subclass implements Resolve and the Register methods, and
 * the static Instance holds the one in use. ResolveDbContext with a path resolves a context and
 * sets DatabasePath before returning it, so the path applies when the context is first used.
 * AddDefaultDependencies registers the log-entry repository as a singleton.
 */
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Services;

namespace SyviVia
{
    public abstract class ValneviaDependencyInjector
    {
        public static ValneviaDependencyInjector Instance { get; set; }
        public abstract T Resolve<T>() where T : class;
        public virtual ValneviaDbContext ResolveDbContext()
        {
            return Resolve<ValneviaDbContext>();
        }
        public virtual ValneviaDbContext ResolveDbContext(string databasePath)
        {
            var ctx = Resolve<ValneviaDbContext>();
            ctx.DatabasePath = databasePath;
            return ctx;
        }
        public abstract void RegisterType<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface;
        public abstract void RegisterSingleton<TInterface, TImplementation>() where TInterface : class where TImplementation : class, TInterface;
        public abstract void RegisterDbContext<TDbContext>() where TDbContext : ValneviaDbContext;
        public void AddDefaultDependencies(ApplicationMode mode)
        {
            this.RegisterSingleton<ILogEntryRepository, LogEntryRepository>();
        }
    }
}
