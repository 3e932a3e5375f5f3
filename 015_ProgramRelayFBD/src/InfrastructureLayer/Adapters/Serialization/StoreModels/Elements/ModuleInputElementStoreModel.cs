/*
 * Stores a module input element together with its module identity, serialized model text and
 * optional type extension. From flattens the snapshot's VariableTypeExtension into a name and a
 * match list, and CreateElementSnapshot rebuilds that extension only when a name was stored. The
 * element part and the variable info part are delegated to their own store models in both
 * directions.
 */
using System;
using System.Collections.Generic;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public class ModuleInputElementStoreModel : BaseElementStoreModel
    {
        public override int Discriminator => 35;

        public ElementStoreModel ElementModel { get; init; }

        public int InputVariableIndex { get; init; }

        public string ModuleName { get; init; }

        public string Company { get; init; }

        public Guid ExtensionModuleUId { get; init; }

        public string VariableTypeExtensionName { get; init; }

        /// <summary>
        /// Refers to the extension's own Matches list rather than a copy, and is null when the
        /// snapshot has no type extension.
        /// </summary>
        public List<VariableTypeExtension.ValueToType> ValueToTypes { get; init; }

        /// <summary>
        /// Copied through unchanged in both directions.
        /// </summary>
        public string ModelSerializedData { get; init; }

        public ModuleVariableInfoStoreModel VariableModel { get ; init ; }
        

        internal static ModuleInputElementStoreModel From(ModuleInputElementSnapshot snapshot)
        {
            return new ModuleInputElementStoreModel()
            {
                ElementModel = ElementStoreModel.From(snapshot.ElementSnapshot),
                InputVariableIndex = snapshot.InputVariableIndex,
                ModuleName = snapshot.ModuleName,
                Company = snapshot.Company,
                ModelSerializedData = snapshot.ModelSerializedData,
                ExtensionModuleUId = snapshot.ExtensionModuleUId,
                VariableTypeExtensionName = snapshot.TypeExtension?.Name,
                ValueToTypes = snapshot.TypeExtension?.Matches,
                VariableModel = ModuleVariableInfoStoreModel.From(snapshot.VariableInfoSnapshot)
            };
        }

        public ModuleInputElementSnapshot CreateElementSnapshot()
        {
            var elementSnapshot = this.ElementModel.CreateElementSnapshot();

            var inputParameterIndex = this.InputVariableIndex;

            var moduleName = this.ModuleName;

            var company = this.Company;

            var extensionModuleUniqueId = this.ExtensionModuleUId;

            VariableTypeExtension variableTypeExtension = null;

            // An extension is recreated only from a non-null name. Stored matches without a name
            // are dropped, and the snapshot then gets a null extension.
            if (this.VariableTypeExtensionName != null)
            {
                variableTypeExtension = new VariableTypeExtension();
                variableTypeExtension.Name = this.VariableTypeExtensionName;
                variableTypeExtension.Matches = this.ValueToTypes;
            }

            // VariableModel must be non-null here, because it is dereferenced without a check.
            var variableInfoSnapshot = this.VariableModel.CreateVariableSnapshot();

            return new ModuleInputElementSnapshot(elementSnapshot, inputParameterIndex, moduleName, company,
                extensionModuleUniqueId, variableTypeExtension, this.ModelSerializedData, variableInfoSnapshot);
        }
    }
}
