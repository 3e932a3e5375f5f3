/*
 * Base for entities whose identity is one unique attribute. Equality, == and the hash code use
 * only that value, and Version plays no part in them.
 */
using System;

namespace DomainTemplates
{
    public abstract class Entity<TUniqueId> : IEquatable<Entity<TUniqueId>>
    {
        /// <summary>
        /// The field target places NonSerialized on the property's backing field, since the
        /// attribute is valid only on fields.
        /// </summary>
        [field: NonSerialized]
        public uint Version { get; set; }

        protected abstract TUniqueId GetUniqueAttribute();

        public override bool Equals(object obj)
        {
            return obj is Entity<TUniqueId> entity && Equals(entity);
        }

        public bool Equals(Entity<TUniqueId> other)
        {
            if (other == null)
            {
                return false;
            }

            return GetUniqueAttribute().Equals(other.GetUniqueAttribute());
        }

        public override int GetHashCode()
        {
            return GetUniqueAttribute().GetHashCode();
        }

        public static bool operator == (Entity<TUniqueId> left, Entity<TUniqueId> right)
        {
            // object.Equals returns true for the same reference and false when exactly one side is
            // null; otherwise it calls the overridden Equals.
            return Equals(left, right);
        }

        public static bool operator != (Entity<TUniqueId> left, Entity<TUniqueId> right)
        {
            return !(left == right);
        }
    }
}
