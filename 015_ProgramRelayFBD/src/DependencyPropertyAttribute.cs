/*
 * Property attribute that names another property path and a value, and whose IsEquals resolves
 * that path on a given object and reports whether the result equals the value, inverted when
 * IsNegative is set.
 */
using System;
using System.Reflection;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Класс, содержащий информацию о свойствах части контрола (элемента)
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DependencyPropertyAttribute : Attribute
    {
        string nameProperty;
        object value;
        /// <summary>
        /// Starts as an empty array rather than null.
        /// </summary>
        Type[] exclusiveType = Type.EmptyTypes;
        bool isNegative;

        public Type[] ExclusiveType
        {
            get { return exclusiveType; }
            set { exclusiveType = value; }
        }

        public bool IsNegative
        {
            get { return isNegative; }
            set { isNegative = value; }
        }
        /// <summary>
        /// Значение, которое определяет доступность свойств
        /// </summary>
        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }
        /// <summary>
        /// Имя свойства, доступность которых определяется значением
        /// </summary>
        public string NameProperty
        {
            get { return nameProperty; }
            set { nameProperty = value; }
        }

        public bool IsEquals(object parent)
        {
            // Each dotted segment is read on the current object, public or not, so "A.B" reads
            // parent.A and then its B.
            string[] properties = NameProperty.Split('.');
            PropertyInfo pi;
            object value = null;
            foreach (string p in properties)
            {
                pi = parent.GetType().GetProperty(p, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                // An unknown segment returns false whatever IsNegative says.
                if (pi == null) return false;
                value = pi.GetValue(parent, null);
                // A null along the path ends the walk with value null, which is then compared with
                // the stored value.
                if (value == null) break;
                parent = value;
            }
            // A null result never matches a primitive stored value, even when IsNegative is set.
            if (this.value != null && this.value.GetType().IsPrimitive && value == null)
                return false;
            return Object.Equals(value, this.value) == !isNegative;
        }
    }
}
