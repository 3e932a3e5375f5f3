using System;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Makes a property read-only in the property grid while another property of the same object
    /// has the given value, or, when negative, while it has any other value; the other property is
    /// named as for <see cref="DependentBrowsableAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class DependentReadOnlyAttribute : Attribute
    {
        public string NameProperty { get; set; }

        public object Value { get; set; }

        public bool IsNegative { get; set; }

        /// <summary>
        /// Whether the condition holds for the object that owns the property.
        /// </summary>
        public bool IsEquals(object instance) =>
            new DependentBrowsableAttribute { NameProperty = NameProperty, Value = Value, IsNegative = IsNegative }.IsEquals(instance);
    }
}
