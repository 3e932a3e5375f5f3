/*
 * Holds a fixed record of a property's name, default value and the path to its parent element, all
 * set once at construction.
 */
using System;

namespace ProgramRelayFBD
{
    public sealed class PropertyItemSnapshot
    {
        public string Name { get; }

        public DomainLayer.NestedElementPath PathToParentElement { get; }
        
        public object DefaultValue { get; }

        public PropertyItemSnapshot(string name, DomainLayer.NestedElementPath pathToParentElement, object defaultValue)
        {
            Name = name;
            // A path whose IsValueEmpty is true throws ArgumentNullException, so no snapshot holds
            // an empty parent path; name and default value go unchecked.
            PathToParentElement = pathToParentElement.IsValueEmpty() ? 
                throw new ArgumentNullException(nameof(pathToParentElement)) : 
                pathToParentElement;
            DefaultValue = defaultValue;
        }
    }
}
