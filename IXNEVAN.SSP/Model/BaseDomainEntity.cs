/*
 * Gives persisted entities a nullable Id and audit columns, plus equality based on identity. Two
 * entities are equal when they are the same instance, or when both have a saved Id (neither null
 * nor 0) that matches and one type derives from the other.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXNEVAN.SSP.Model
{
    public abstract class BaseDomainEntity
    {

        #region [ DB Columns ]
        /// <summary>
		/// Id
		/// </summary>
		public long? Id { get; set; }

		public string RowCreatedBy { get; set; }
		public string RowUpdatedBy { get; set; }
		public DateTime? RowCreatedDtUtc { get; set; }
		public DateTime? RowUpdatedDtUtc { get; set; }
        #endregion [ DB Columns ]


        // for comparing two objects of the same type
        public static bool operator ==(BaseDomainEntity x, BaseDomainEntity y)
        {
            // The static object.Equals handles null operands first and then calls the overridden
            // Equals, so two nulls compare equal and a null never equals an entity.
            return Equals(x, y);
        }

        // for comparing two objects of the same type
        public static bool operator !=(BaseDomainEntity x, BaseDomainEntity y)
        {
            return !(x == y);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BaseDomainEntity);
        }

        public override int GetHashCode()
        {
            // An Id of 0 falls back to the reference hash. Any other Id uses the Id's hash, and a
            // null Id hashes to 0, so entities that are equal get the same hash.
            return Equals(Id, 0L) ? base.GetHashCode() : Id.GetHashCode();
        }

        private static bool IsTransient(BaseDomainEntity obj)
        {
            // An entity is transient (not yet saved) when its Id is null or 0; a null argument is
            // not transient.
            return obj != null && (obj.Id == null || Equals(obj.Id, 0L));
        }

        private Type GetUnproxiedType()
        {
            return GetType();
        }

        public virtual bool Equals(BaseDomainEntity other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            if (!IsTransient(this) &&
                !IsTransient(other) &&
                Equals(Id, other.Id))
            {
                var otherType = other.GetUnproxiedType();
                var thisType = GetUnproxiedType();
                // For example, a base entity and a derived entity that both have Id 5 are equal,
                // but two unrelated types that both have Id 5 are not.
                return thisType.IsAssignableFrom(otherType) ||
                        otherType.IsAssignableFrom(thisType);
            }

            return false;
        }
    }

}
