/*
 * Declares a generic data-access contract for one entity class, covering queries, counts, lookups
 * by id, inserts, updates and two kinds of delete. Query methods return IQueryable, so callers can
 * add filters or paging before the query runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SyviVia
{
    public interface IRepository<TEntity> : Interfaces.IRepositoryBase where TEntity : class
    {
        IQueryable<TEntity> GetAll();
        IQueryable<TEntity> GetAllDefaultOrderBy();
        /// <summary>
        /// orderBySelector picks the sort key, with TKey inferred from it, and setting orderByDesc
        /// to true reverses the order.
        /// </summary>
        IQueryable<TEntity> GetAll<TKey>(Expression<Func<TEntity, TKey>> orderBySelector, bool orderByDesc);
        TEntity FindById(int id);
        IEnumerable<TEntity> GetMultipleById(params int[] ids);
        int CountAll();
        int CountAll(Expression<Func<TEntity, bool>> selector);
        TEntity Insert(TEntity entity);
        void InsertRange(IEnumerable<TEntity> entities);
        TEntity InsertOrUpdate(TEntity entity);
        TEntity Update(TEntity entity);
        void SoftDelete(TEntity entity);
        void PersistentDelete(TEntity entity);
        void SoftDeleteRange(IEnumerable<TEntity> entities);
        
    }
}
