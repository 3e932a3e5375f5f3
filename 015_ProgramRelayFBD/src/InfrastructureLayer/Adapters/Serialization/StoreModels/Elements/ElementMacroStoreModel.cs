/*
 * Stores a macro element. From gathers the block model, macro id, property array and optional
 * last-update id from a snapshot, and CreateElementMacroSnapshot rebuilds the snapshot from those
 * same four parts.
 */
using System;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class ElementMacroStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Fixed type tag 37 identifies this element kind among the BaseElementStoreModel
        /// subclasses.
        /// </summary>
        public override int Discriminator => 37;

        public ElementBlockStoreModel ElementBlockModel { get; init; }

        public Guid MacroUniqueId { get; init; }

        public ArrayPropertyStoreModel Properties { get; init; }

        /// <summary>
        /// Null when the snapshot has no last-update id; it is copied through unchanged in both
        /// directions.
        /// </summary>
        public Guid? LastUpdatingId { get; init; }

        internal static ElementMacroStoreModel From(ElementMacroSnapshot snapshot)
        {
            return new ElementMacroStoreModel()
            {
                ElementBlockModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
                MacroUniqueId = snapshot.MacroUniqueId,
                Properties = ArrayPropertyStoreModel.From(snapshot.Properties),
                LastUpdatingId = snapshot.LastUpdatingId
            };
        }

        public ElementMacroSnapshot CreateElementMacroSnapshot()
        {
            return new ElementMacroSnapshot(ElementBlockModel.CreateElementSnapshot(), this.MacroUniqueId,
                this.Properties.CreateArrayPropertySnapshot(), this.LastUpdatingId);
        }
    }
}
