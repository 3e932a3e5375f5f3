/*
 * Marker attribute for classes or properties; IsNoMacro checks whether the property named by an
 * ArrayProperty.PropertyItem carries it.
 */
using System;
using System.Reflection;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Маркировочный класс. Обозначает свойство для которого не надо привязывать возможность макросов.
    /// </summary>  
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class NoMacroAttribute : Attribute
    {
        public NoMacroAttribute() : base() { }

        internal static bool IsNoMacro(ArrayProperty.PropertyItem property)
        {
            // Looks the name up on the runtime type of BaseProperty; an unknown name gives null
            // and therefore false.
            var propertyInfo = property.BaseProperty.GetType().GetProperty(property.Name);
            return propertyInfo != null && Attribute.IsDefined(propertyInfo, typeof(NoMacroAttribute));
        }
    }
}
