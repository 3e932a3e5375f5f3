/*
 * Flattens a macro input snapshot into storable fields and rebuilds it. The nested
 * ElementInputSnapshot is split into its element model and Index, and InputName is kept alongside
 * them.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.Macroes;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    public class MacroInputStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Fixed tag 38. The macro output model uses 39.
        /// </summary>
        public override int Discriminator => 38;
        public ElementStoreModel ElementModel { get; init; }
        public int Index { get; init; }
        public string InputName { get; init; }

        internal static MacroInputStoreModel From(MacroInputSnapshot snapshot)
        {
            // The wrapped element is converted through ElementStoreModel, and Index is copied from
            // the same inner snapshot.
            return new MacroInputStoreModel()
            {
                ElementModel = ElementStoreModel.From(snapshot.ElementInputSnapshot.ElementSnapshot),
                InputName = snapshot.InputName,
                Index = snapshot.ElementInputSnapshot.Index
            };
        }

        public MacroInputSnapshot CreateElementSnapshot()
        {
            // Reassembles the two-level structure: first the element and index, then the wrapper
            // with InputName.
            return new MacroInputSnapshot(new ElementInputSnapshot(ElementModel.CreateElementSnapshot(), Index), InputName);
        }
    }
}
