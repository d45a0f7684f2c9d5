#region Using Directives

using System.Linq.Expressions;

#endregion

namespace SyviVia.UnitsOfWork.Interoperability
{
    public abstract class BaseInteroperabilityUnitOfWork<TEntity>

    {
        /// <summary>
        /// Returns all the entities on the table
        /// </summary>
        /// <returns>The list of entities</returns>
        public abstract IEnumerable<TEntity> GetAll();
        /// <summary>
        /// Returns all the entities in the table and sorts them
        /// </summary>
        /// <returns>The sorted list of entities</returns>
        public abstract IEnumerable<TEntity> GetAll<TKey>(Expression<Func<TEntity, TKey>> orderBySelector, bool orderByDesc);

        /// <summary>
        /// Make concurrent a list of entities
        /// </summary>
        public abstract Task<List<TEntity>> GetAllAsync();
        /// <summary>
        /// Return an entity
        /// </summary>
        /// <param name="entityId">The entity id in the table</param>
        /// <returns> The entity</returns>
        public abstract TEntity GetById(int entityId, string? interoperabilityId = null);

        /// <summary>
        /// Make concurrent an entity
        /// </summary>
        /// <param name="entityId">The entity id in the table</param>
        public abstract Task<TEntity> GetByIdAsync(int entityId, string? interoperabilityId = null);

        /// <summary>
        /// Return a list of entities with the id's in the list of ids
        /// </summary>
        /// <param name="ids"> List of ids </param>
        /// <returns>List of entities</returns>
        public abstract IEnumerable<TEntity> GetMultipleById(params int[] ids);
    }
}
