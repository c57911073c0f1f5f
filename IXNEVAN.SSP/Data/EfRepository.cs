using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IXNEVAN.SSP.Data.Interfaces;
using IXNEVAN.SSP.Model;

namespace IXNEVAN.SSP.Data
{
    /// <summary>
    /// IRepository over an IDbContext (EF6); each change is saved at once.
    /// </summary>
    public class EfRepository<T> : IRepository<T> where T : BaseDomainEntity
    {
        private readonly IDbContext _context;

        private IDbSet<T> _entities;

        public EfRepository(IDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The set is fetched once on first use and then reused for the repository's lifetime.
        /// </summary>
        private IDbSet<T> Entities => _entities ?? (_entities = _context.Set<T>());

        public T GetById(object id)
        {
            return Entities.Find(id);
        }

        public void Insert(T entity)
        {
            Entities.Add(entity);
            _context.SaveChanges();
        }

        public void Insert(IEnumerable<T> entities)
        {
            foreach (var entity in entities)
            {
                Entities.Add(entity);
            }
            _context.SaveChanges();
        }

        public void Update(T entity)
        {
            // Commits whatever the shared context tracks, not just this entity. An entity not
            // attached to this context is not written.
            _context.SaveChanges();
        }

        public void Delete(T entity)
        {
            Entities.Remove(entity);
            _context.SaveChanges();
        }

        public void Delete(IEnumerable<T> entities)
        {
            // ToList copies first, so removing items cannot change the sequence being walked, e.g.
            // when a query over Table is passed in.
            foreach (var entity in entities.ToList())
            {
                Entities.Remove(entity);
            }
            _context.SaveChanges();
        }

        public IQueryable<T> Table => Entities;

        /// <summary>
        /// Entities read this way are not tracked, so changing them and calling Update saves
        /// nothing.
        /// </summary>
        public IQueryable<T> TableNoTracking => Entities.AsNoTracking();

        public IDbContext GetContext()
        {
            return _context;
        }
    }
}
