/*
 * The program's service locator: holds the service collection while the start fills it and the provider once the host is
 * built. Database contexts that units of work give back when disposed are queued and handed out again by Resolve, and the
 * real-time tests share one context.
 */
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using SyviVia;
using SyviVia.Implementations;
using DrataRa.Interfaces.Models;
using DrataRa.Services.UnitsOfWork;
using DrataRa.ViewModels;
using DrataRa.ViewModels.PatientList;

namespace DrataRa;

public class DrataRaDependencyInjector : ValneviaDependencyInjector
{
    private static readonly Lazy<DrataRaDependencyInjector> _instance = new(() => new DrataRaDependencyInjector());
    public static new DrataRaDependencyInjector Instance => _instance.Value;

    private readonly ConcurrentQueue<ValneviaDbContext> _dbContexts = new();
    private IServiceCollection _services;
    private IServiceProvider _serviceProvider;
    private ValneviaDbContext _realTimeDbContext;

    private DrataRaDependencyInjector()
    {
        ValneviaDependencyInjector.Instance = this;
        BaseEFUnitOfWork.OnUnitOfWorkDisposed += EnqueueDbContext;
    }

    public ValneviaDbContext RealTimeDbContext => _realTimeDbContext ??= _serviceProvider.GetRequiredService<ValneviaDbContext>();

    public void SetServiceCollection(IServiceCollection services) => _services = services;

    public void SetServiceProvider(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        _realTimeDbContext = null;
        _dbContexts.Clear();
    }

    public override T Resolve<T>() where T : class
    {
        if (typeof(T) == typeof(ValneviaDbContext) && _dbContexts.TryDequeue(out var dbContext))
        {
            return (T)(object)dbContext;
        }
        return _serviceProvider.GetRequiredService<T>();
    }

    public void EnqueueDbContext(ValneviaDbContext dbContext)
    {
        // a context opened on another database file (a backup, an import) is not handed out again
        if (dbContext == null || dbContext == _realTimeDbContext || !string.IsNullOrEmpty(dbContext.DatabasePath)) return;
        dbContext.ChangeTracker.Clear();
        _dbContexts.Enqueue(dbContext);
    }

    public Task<PatientListViewModel> ProvidePatientListViewModel()
    {
        PatientListViewModel viewModel = Resolve<IAppConfiguration>().IsSinglePatientMode && _serviceProvider.GetService<ISinglePatientUnitOfWork>() != null
            ? Resolve<SinglePatientListViewModel>()
            : Resolve<PatientListManagerViewModel>();
        return Task.FromResult(viewModel);
    }

    public override void RegisterType<TInterface, TImplementation>() => _services.AddTransient<TInterface, TImplementation>();

    public override void RegisterSingleton<TInterface, TImplementation>() => _services.AddSingleton<TInterface, TImplementation>();

    public override void RegisterDbContext<TDbContext>() => _services.AddTransient<TDbContext>();
}
