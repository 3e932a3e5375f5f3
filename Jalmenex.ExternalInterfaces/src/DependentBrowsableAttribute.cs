using System;
using System.Reflection;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Shows a property in the property grid only while another property of the same object has
    /// the given value, or, when negative, while it has any other value. The other property is
    /// named by its path from the object, its parts joined by dots ("VariableDescriptor.TypeVariable");
    /// a part that is null or missing along the path makes the value null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class DependentBrowsableAttribute : Attribute
    {
        public string NameProperty { get; set; }

        public object Value { get; set; }

        public bool IsNegative { get; set; }

        /// <summary>
        /// Whether the condition holds for the object that owns the property.
        /// </summary>
        public bool IsEquals(object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            var isEqual = Equals(GetPathValue(instance, NameProperty), Value);
            return IsNegative ? !isEqual : isEqual;
        }

        private static object GetPathValue(object instance, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new InvalidOperationException(nameof(NameProperty));
            }

            var current = instance;
            foreach (var name in path.Split('.'))
            {
                if (current == null)
                {
                    return null;
                }

                var property = current.GetType().GetProperty(name,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (property == null)
                {
                    return null;
                }

                current = property.GetValue(current, null);
            }

            return current;
        }
    }
}
