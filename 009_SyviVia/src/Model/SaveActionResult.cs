using System;

namespace SyviVia.Model
{
    /// <summary>
    /// Outcome of a save: the id of the saved entity and the rows the database changed, or the
    /// exception that stopped it.
    /// </summary>
    public class SaveActionResult
    {
        public SaveActionResult(int entityId, int rowsAffected)
        {
            EntityId = entityId;
            RowsAffected = rowsAffected;
        }

        public SaveActionResult(Exception exception)
        {
            Exception = exception;
        }

        public int EntityId { get; }

        public int RowsAffected { get; }

        public Exception Exception { get; }

        public bool IsSuccessful => Exception == null && RowsAffected > 0;
    }
}
