using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Data.Entity;
using System.Linq;
using IXNEVAN.SSP.Common.Helpers;
using IXNEVAN.SSP.Data.Interfaces;
using IXNEVAN.SSP.Model;
using IXNEVAN.SSP.Model.Interfaces;

namespace IXNEVAN.SSP.Data.Context
{
    /// <summary>
    /// The SQL database (connection string SspDbContext); its model is made of the exported entity type configurations.
    /// </summary>
    public class SspDbContext : DbContext, IDbContext
    {
        /// <summary>
        /// The connection string is looked up by name in the application config.
        /// </summary>
        public SspDbContext() : base("name=SspDbContext")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Every assembly in the application directory is scanned. The model holds only the
            // entity types that exported IEntityTypeConfiguration classes map.
            var container = new CompositionContainer(new DirectoryCatalog(AssemblyHelper.AssemblyDirectory));

            // dynamic lets the runtime choose the generic Configurations.Add overload that fits
            // each concrete configuration's type.
            foreach (dynamic configuration in container.GetExportedValues<IEntityTypeConfiguration>())
            {
                modelBuilder.Configurations.Add(configuration);
            }

            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// Hides DbContext.Set, narrowing TEntity to domain entities and returning IDbSet.
        /// </summary>
        public new IDbSet<TEntity> Set<TEntity>() where TEntity : BaseDomainEntity
        {
            return base.Set<TEntity>();
        }

        public IList<TEntity> ExecuteStoredProcedureList<TEntity>(string commandText, params object[] parameters) where TEntity : BaseDomainEntity, new()
        {
            return Database.SqlQuery<TEntity>(commandText, parameters).ToList();
        }

        public IEnumerable<TElement> SqlQuery<TElement>(string sql, params object[] parameters)
        {
            return Database.SqlQuery<TElement>(sql, parameters);
        }

        public int ExecuteSqlCommand(string sql, bool doNotEnsureTransaction = false, int? timeout = null, params object[] parameters)
        {
            var previousTimeout = Database.CommandTimeout;

            // The timeout override is meant for this one call; a null timeout keeps the current
            // value.
            Database.CommandTimeout = timeout ?? previousTimeout;

            var result = Database.ExecuteSqlCommand(doNotEnsureTransaction ? TransactionalBehavior.DoNotEnsureTransaction : TransactionalBehavior.EnsureTransaction, sql, parameters);

            Database.CommandTimeout = previousTimeout;

            return result;
        }
    }
}
