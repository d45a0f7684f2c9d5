using SyviVia.AdditionalModels;
using SyviVia.Enums;
using SyviVia.Model;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace SyviVia.Interfaces
{
    public interface IUnitOfWork : IBaseUnitOfWork, IDisposable
    {
        /// <summary>
        /// Gets model data using the model's id.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="id">Model's Id.</param>
        /// <returns>An instance of the model associated with the given ID.</returns>
        Task<T> GetById<T>(int id) where T : BaseModel;

        /// <summary>
        /// Gets model data using the interoperability ID.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="interoperabilityId">The model's interoperability ID.</param>
        /// <returns>An instance of the model associated with the given interoperability ID.</returns>
        Task<T> GetById<T>(string interoperabilityId) where T : BaseModel;

        /// <summary>
        /// Gets the first or default entity found using the predicate passed as parameter, and ordering by an expressin.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <typeparam name="TKey">The type of the key used when ordering the result collection.</typeparam>
        /// <param name="predicate">The predicate (search constraint).</param>
        /// <param name="orderBySelector">The key expression to use when ordering the result collection.</param>
        /// <returns>The first model found; or a null object if none meets the constraints.</returns>
        Task<T> FirstOrDefault<T, TKey>(Expression<Func<T, TKey>> orderBySelector, Func<T, bool> predicate = null) where T : BaseModel;

        /// <summary>
        /// Gets the last or default entity found using the predicate passed as parameter, and ordering by an expressin.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <typeparam name="TKey">The type of the key used when ordering the result collection.</typeparam>
        /// <param name="predicate">The predicate (search constraint).</param>
        /// <param name="orderBySelector">The key expression to use when ordering the result collection.</param>
        /// <returns>The last model found; or a null object if none meets the constraints.</returns>
        Task<T> LastOrDefault<T, TKey>(Expression<Func<T, TKey>> orderBySelector, Func<T, bool> predicate = null) where T : BaseModel;

        /// <summary>
        /// Gets a list of entities using a single or collection of Identifiers.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="ids">The Ids of the entities to be retrieved.</param>
        /// <returns>A collection of found entities using the collection of ids to search.</returns>
        Task<List<T>> GetMultipleById<T>(params int[] ids) where T : BaseModel;

        /// <summary>
        /// Gets lists of entities
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <returns>A list of entities.</returns>
        Task<List<T>> GetAll<T>() where T : BaseModel;

        /// <summary>
        /// Gets list of paginated entities.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="page">The current page.</param>
        /// <param name="quantity">The number of entries per page.</param>
        /// <returns>A list od entities based on the page number and number of entries per page.</returns>
        Task<List<T>> GetAll<T>(int page, int quantity) where T : BaseModel;

        /// <summary>
        /// Gets all entities and ordering the collection based on an expression.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <typeparam name="TKey">The type of the key used when ordering the result collection.</typeparam>
        /// <param name="orderBySelector">The key expression to use when ordering the result collection.</param>
        /// <param name="orderByDescending">Defines the order of the collection. False for ascending and True for descending order.</param>
        /// <returns></returns>
        Task<List<T>> GetAll<T, TKey>(Expression<Func<T, TKey>> orderBySelector, bool orderByDescending = false) where T : BaseModel;

        /// <summary>
        /// Search for a collection of entities using an Expression as search filter.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="searchExpression">A predicate to use to filter the results based on this criteria.</param>
        /// <returns>A collection of entities matching the search criteria.</returns>
        Task<List<T>> Search<T>(Expression<Func<T, bool>> searchExpression) where T : BaseModel;

        /// <summary>
        /// Determines whether any element of a sequence matches a given search criteria.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="searchExpression">Search expression for verification (predicate).</param>
        /// <returns>True if matches are found; False if no match exists.</returns>
        Task<bool> ExistsAny<T>(Expression<Func<T, bool>> searchExpression) where T : BaseModel;

        /// <summary>
        /// Gets the total count of database entries of an entity.
        /// </summary>   
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <returns>The total count of database entries to the specified entity.</returns>
        Task<int> CountAll<T>() where T : BaseModel;

        /// <summary>
        /// Gets the total count of database entries of an entity using a predicate.
        /// </summary> 
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="selector">The search criteria.</param>
        /// <returns>The total count of database entries using an expression as search filter.</returns>
        Task<int> CountAll<T>(Expression<Func<T, bool>> selector) where T : BaseModel;

        /// <summary>
        /// Saves (Inserts or Updates) the informed entity in the Database
        /// </summary>
        /// <typeparam name="T">The entity type that must be inherited from BaseModel</typeparam>
        /// <param name="entity">The entity instance</param>
        /// <returns></returns>
        Task<SaveActionResult> SaveEntity<T>(T entity, bool writeLog = true, LogAction? action = null) where T : BaseModel;

        /// <summary>
        /// Saves or Updates a list of entities using a transaction in order to allow rollback in case of error.
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="models">Entities to save.</param>
        /// <returns></returns>
        Task<SaveActionResult> SaveMultipleEntities<T>(IEnumerable<T> models, bool writeLog = true, LogAction? action = null) where T : BaseModel;

        /// <summary>
        /// Marks the selected entity is Soft Deleted (column 'IsDeleted" as true) in the Database
        /// </summary>
        /// <typeparam name="T">The entity type that must be inherited from BaseModel</typeparam>
        /// <param name="entity">The entity instance to delete</param>
        /// <returns></returns>
        Task<SaveActionResult> SoftDelete<T>(T entity, bool writeLog) where T : BaseModel;

        /// <summary>
        /// Marks the selected entities as Soft Deleted (column 'IsDeleted" as true) in the Database
        /// </summary>
        /// <typeparam name="T">The entity type that must be inherited from BaseModel</typeparam>
        /// <param name="entities">The entity instances to delete</param>
        /// <returns></returns>
        Task<SaveActionResult> SoftDelete<T>(IEnumerable<T> entities, bool writeLog) where T : BaseModel;

        /// <summary>
        /// Deletes the selected entity from database (executes a physical delete).
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="entityId">the Entity Id to be deleted.</param>
        /// <param name="writeLog">Determines if must save log</param>
        SaveActionResult PersistentDelete<T>(int entityId, bool writeLog) where T : BaseModel;

        /// <summary>
        /// Deletes the selected entities from database (executes a physical delete).
        /// </summary>
        /// <typeparam name="T">Model type, such as Sessao, Tratamento, etc...</typeparam>
        /// <param name="entityIds">The Entities Ids to be deleted.</param>
        /// <param name="writeLog">Determines if must save log</param>
        SaveActionResult PersistentDelete<T>(IEnumerable<int> entityIds, bool writeLog) where T : BaseModel;

        /// <summary>
        /// Changes the database path and initializes the database with the new one.
        /// </summary>
        /// <param name="newPath">The new Database path.</param>
        void ChangeDatabasePath(string newPath);
    }
}
