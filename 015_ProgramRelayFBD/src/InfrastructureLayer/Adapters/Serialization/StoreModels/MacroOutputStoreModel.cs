/*
 * Flattens a macro output snapshot into a stored element model, Index and OutputName, and rebuilds
 * it on load. Only some of the inner ElementOutputSnapshot data is kept.
 */
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.Macroes;
using System;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels
{
    public class MacroOutputStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Fixed tag 39, next to 38 for macro inputs.
        /// </summary>
        public override int Discriminator => 39;
        public ElementStoreModel ElementModel { get; init; }
        public int Index { get; init; }
        public string OutputName { get; init; }

        internal static MacroOutputStoreModel From(MacroOutputSnapshot snapshot)
        {
            // Reads only the element and Index from the inner output snapshot. Nothing else from
            // it is stored.
            return new MacroOutputStoreModel()
            {
                ElementModel = ElementStoreModel.From(snapshot.ElementOutputSnapshot.ElementSnapshot),
                Index = snapshot.ElementOutputSnapshot.Index,
                OutputName = snapshot.OutputName
            };
        }

        public MacroOutputSnapshot CreateElementSnapshot()
        {
            // The third constructor argument has no stored counterpart, so restoring always passes
            // -1 regardless of what the saved snapshot held.
            return new MacroOutputSnapshot(new ElementOutputSnapshot(ElementModel.CreateElementSnapshot(), Index, -1), OutputName);
        }
    }
}
