/*
 * Marks properties and reports whether an array item's property carries that mark.
 */
using System;

namespace ProgramRelayFBD {

    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    internal sealed class IsEditMacroAttribute : Attribute {

        internal static bool IsEditMacro(ArrayProperty.PropertyItem property) {
            // The property is found by name on the runtime type of BaseProperty; if no property
            // matches, the result is false.
            var propertyInfo = property.BaseProperty.GetType().GetProperty(property.Name);
            return propertyInfo is not null && IsDefined(propertyInfo, typeof(IsEditMacroAttribute));
        }
    }

}
