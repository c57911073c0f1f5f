using System.Collections.Generic;
using System.Data.Entity;
using IXNEVAN.SSP.Model;

namespace IXNEVAN.SSP.Data.Interfaces
{
    /// <summary>
    /// Defining the Database Context Interface
    /// </summary>
    public interface IDbContext
    {
        /// <summary>
        /// Gets the set.
        /// </summary>
        /// <typeparam name="TEntity">The type of the entity.</typeparam>
        /// <returns>Returns a DbSet.</returns>
        IDbSet<TEntity> Set<TEntity>() where TEntity : BaseDomainEntity;

        /// <summary>
        /// Saves the changes.
        /// </summary>
        /// <returns>Returns an number that represents how many entities has been saved.</returns>
        int SaveChanges();

        /// <summary>
        /// Executes the stored procedure list.
        /// </summary>
        /// <typeparam name="TEntity">The type of the entity.</typeparam>
        /// <param name="commandText">The stored procedure</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Returns an IList with the stored procedure data.</returns>
        IList<TEntity> ExecuteStoredProcedureList<TEntity>(string commandText, params object[] parameters) where TEntity : BaseDomainEntity, new();

        /// <summary>
        /// Sqls the query.
        /// </summary>
        /// <typeparam name="TElement">The type of the element.</typeparam>
        /// <param name="sql">The SQL.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Returns the data as IEnumerable. </returns>
        IEnumerable<TElement> SqlQuery<TElement>(string sql, params object[] parameters);

        /// <summary>
        /// Executes the SQL command.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="doNotEnsureTransaction">If set to <c>true</c> [do not ensure transaction].</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Returns an number for how many entities which has been executed.</returns>
        int ExecuteSqlCommand(string sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters);
    }
}
