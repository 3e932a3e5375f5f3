using System;
using System.Linq;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    /// <summary>
    /// Stored item of an array property: its name, the path of element ids to the element that
    /// owns it and its default value.
    /// </summary>
    public class PropertyItemStoreModel
    {
        public string Name { get; init; }
        public Guid[] PathToParentElement { get; init; }
        public object DefaultValue { get; init; }

        internal static PropertyItemStoreModel From(PropertyItemSnapshot snapshot)
        {
            return new PropertyItemStoreModel()
            {
                Name = snapshot.Name,
                PathToParentElement = snapshot.PathToParentElement.GetValue().ToArray(),
                DefaultValue = snapshot.DefaultValue
            };
        }

        public PropertyItemSnapshot CreatePropertyItemSnapshot()
        {
            return new PropertyItemSnapshot(Name, new NestedElementPath(PathToParentElement), DefaultValue);
        }
    }
}
