using System;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
    /// <summary>
    /// Input variable of an extension module, bound to the module's input by its variable index.
    /// </summary>
    public sealed class ModuleInputVariableInfo : BaseInputVariableInfo
    {
        private readonly Guid _extensionModuleUId;
        /// <summary>
        /// Read from a project, the module is set once the project's modules are restored.
        /// </summary>
        private readonly IDeviceModuleModelInfo _deviceModule;
        private readonly RedefineInputOutputVariableTypeService _redefineService = new RedefineInputOutputVariableTypeService();

        public ModuleInputVariableInfo(VariableType variableType, IDeviceModuleModelInfo deviceModule, int inputVariableIndex)
            : base(inputVariableIndex)
        {
            _extensionModuleUId = deviceModule.UniqueId;
            _deviceModule = deviceModule;
            SetVariableType(variableType);
        }

        public ModuleInputVariableInfo(ModuleVariableInfoSnapshot snapshot)
            : base(snapshot.VariableIndex)
        {
            _extensionModuleUId = snapshot.ExtensionModuleUId;
            DomainEvents.Raise(new ReferenceToExtensionModuleDiscoveredEvent(_extensionModuleUId, this,
                typeof(ModuleInputVariableInfo).GetFieldHandle(nameof(_deviceModule))));
            SetVariableType(snapshot.DataType);
        }

        public Guid ExtensionModuleUId => _extensionModuleUId;

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            var variable = program.Generator.GetInputVariable(GetGlobalVariableIndex());
            _redefineService.Redefine(TypeVariable, variable);

            return variable;
        }

        /// <summary>
        /// The module stands on the bus at its slot plus one.
        /// </summary>
        public override GlobalVariableIndex GetGlobalVariableIndex() => new GlobalVariableIndex((int)_deviceModule.SlotNumber + 1, InputNumber);

        public ModuleVariableInfoSnapshot CreateSnapshot() => new ModuleVariableInfoSnapshot(InputNumber, TypeVariable, _extensionModuleUId);
    }
}
