/*
 * Stores a nested macro element's parameters as two parallel arrays, names and item models, which
 * MacroPropertyTranslator joins back into a dictionary by index.
 */
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class NestedMacroElementPropertyStoreModel : BaseMacroPropertyStoreModel
    {
        public override int Discriminator => 6;
        public string[] UniquePropertyNames { get; init; }

        public PropertyItemStoreModel[] PropertyItems { get; init; }

        /// <summary>
        /// Both sequences are materialized in their own order, so callers must supply names and
        /// items in matching order: position i of UniquePropertyNames belongs to PropertyItems[i].
        /// </summary>
        internal static NestedMacroElementPropertyStoreModel From(IEnumerable<string> uniqueProeprtyNames,
            IEnumerable<PropertyItemSnapshot> propertyItemSnapshots)
        {
            return new NestedMacroElementPropertyStoreModel()
            {
                UniquePropertyNames = uniqueProeprtyNames.ToArray(),
                PropertyItems = propertyItemSnapshots.Select(PropertyItemStoreModel.From)
                    .ToArray()
            };
        }
    }
}
