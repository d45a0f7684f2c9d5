/*
 * Produces per model the description string and int array that log entries take.
 */
namespace SyviVia.Interfaces
{
    public interface ILoggingUnitOfWork
    {
        string GenerateAdditionalDescription<M>(M model);
        int[] GenerateAdditionalValues<M>(M model);
    }
}
