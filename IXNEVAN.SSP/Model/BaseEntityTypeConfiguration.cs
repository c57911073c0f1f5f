/*
 * Base for Entity Framework fluent mappings of T, with an overridable hook invoked during
 * construction.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;
using IXNEVAN.SSP.Model.Interfaces;

namespace IXNEVAN.SSP.Model
{
    public abstract class BaseEntityTypeConfiguration<T> : EntityTypeConfiguration<T>, IEntityTypeConfiguration where T : class
    {
        protected BaseEntityTypeConfiguration()
        {
            // This runs before a derived constructor's body, so overrides cannot use state set
            // there.
            this.PostInitialize();
        }

        protected virtual void PostInitialize()
        {
        }
    }
}
