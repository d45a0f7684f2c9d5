/*
 * Holds a flag, guarded by a lock, that marks migration as complete, and lets a thread block until
 * another thread sets it.
 */
using System.Threading.Tasks;

namespace DrataRa.Helper.Utilities;

public static class MigrationUtility
{
    private static readonly object LockingObject = new();

    private static bool _migrationCompleted;

    public static bool IsMigrationCompleted()
    {
        lock (LockingObject)
        {
            return _migrationCompleted;
        }
    }

    public static void SetMigrationCompletion(bool isCompleted)
    {
        lock (LockingObject)
        {
            _migrationCompleted = isCompleted;
        }
    }

    public static void WaitForMigrationCompletion()
    {
        bool completion;
        // This checks every 100 ms with no timeout, so the calling thread blocks until
        // SetMigrationCompletion(true) is called.
        do
        {
            completion = IsMigrationCompleted();

            if (!completion)
            {
                Task.Delay(100).Wait();
            }
        } while (!completion);
    }
}
