using System.Collections.Generic;
using System.Linq;
using IXNEVAN.SSP.Model;

namespace IXNEVAN.SSP.Data.Interfaces
{
    /// <summary>
    /// Definition for the Repository 
    /// </summary>
    public interface IRepository<T> where T : BaseDomainEntity
    {
        /// <summary>
        /// Gets a entity by using the id as a search filter.
        /// </summary>
        /// <param name="id">Id for the entity.</param>
        /// <returns>Returns an entity by Id.</returns>
        T GetById(object id);

        /// <summary>
        /// Insert an entity to the database.
        /// </summary>
        /// <param name="entity">The entity.</param>
        void Insert(T entity);

        /// <summary>
        /// Insert a list with entities into DB.
        /// </summary>
        /// <param name="entities">List with entities</param>
        void Insert(IEnumerable<T> entities);

        /// <summary>
        /// Update an entity in the database.
        /// </summary>
        /// <param name="entity">The entity.</param>
        void Update(T entity);

        /// <summary>
        /// Delete an entity from the database.
        /// </summary>
        /// <param name="entity">The entity.</param>
        void Delete(T entity);
        
        /// <summary>
        /// Delete a list with entities from the DB.
        /// </summary>
        /// <param name="entities">Entities to be deleted.</param>
        void Delete(IEnumerable<T> entities);

        /// <summary>
        /// Access to all the entities in the database.
        /// </summary>
        IQueryable<T> Table { get; }

        /// <summary>
        /// Asscess to the entities in the database as nontracking.
        /// </summary>
        IQueryable<T> TableNoTracking { get; }

        /// <summary>
        /// Gets the context.
        /// </summary>
        /// <returns>Return dbcontext.</returns>
        IDbContext GetContext();
    }
}
