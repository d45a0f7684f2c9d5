/*
 * Keeps one spirometry unit of work, created lazily under a lock. UpdateInstance only sets a flag,
 * so the next read of Instance disposes the old unit of work and resolves a fresh one from the
 * injector.
 */
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork;
public sealed class SpirometryUnitOfWorkInstanceManager
{
    private static ISpirometryUnitOfWork? instance = null;
    private static readonly object padlock = new object();
    private static bool needToUpdate = false;

    public static ISpirometryUnitOfWork Instance
    {
        get
        {
            lock (padlock)
            {
                if (instance == null || needToUpdate)
                {
                    instance?.Dispose();
                    instance = DrataRaDependencyInjector.Instance.Resolve<ISpirometryUnitOfWork>();
                    needToUpdate = false;
                }
                return instance;
            }
        }
    }

    public static void UpdateInstance()
    {
        needToUpdate = true;
    }
}
