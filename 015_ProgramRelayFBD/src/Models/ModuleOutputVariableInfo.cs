using System;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.Models
{
    /// <summary>
    /// Output variable of an extension module, bound to the module's output by its variable index.
    /// </summary>
    public sealed class ModuleOutputVariableInfo : BaseOutputVariableInfo
    {
        private readonly Guid _extensionModuleUId;
        /// <summary>
        /// Read from a project, the module is set once the project's modules are restored.
        /// </summary>
        private readonly IDeviceModuleModelInfo _deviceModule;
        private readonly RedefineInputOutputVariableTypeService _redefineService = new RedefineInputOutputVariableTypeService();

        public ModuleOutputVariableInfo(VariableType variableType, IDeviceModuleModelInfo deviceModule, int outputVariableIndex)
            : base(outputVariableIndex)
        {
            _extensionModuleUId = deviceModule.UniqueId;
            _deviceModule = deviceModule;
            SetVariableType(variableType);
        }

        public ModuleOutputVariableInfo(ModuleVariableInfoSnapshot snapshot)
            : base(snapshot.VariableIndex)
        {
            _extensionModuleUId = snapshot.ExtensionModuleUId;
            DomainEvents.Raise(new ReferenceToExtensionModuleDiscoveredEvent(_extensionModuleUId, this,
                typeof(ModuleOutputVariableInfo).GetFieldHandle(nameof(_deviceModule))));
            SetVariableType(snapshot.DataType);
        }

        public Guid ExtensionModuleUId => _extensionModuleUId;

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            var variable = program.Generator.GetOutputVariable(GetGlobalVariableIndex());
            if (variable == null)
            {
                throw new ProgrammableRelayException();
            }

            _redefineService.Redefine(TypeVariable, variable);

            return variable;
        }

        /// <summary>
        /// The module stands on the bus at its slot plus one.
        /// </summary>
        public override GlobalVariableIndex GetGlobalVariableIndex() => new GlobalVariableIndex((int)_deviceModule.SlotNumber + 1, OutputNumber);

        public ModuleVariableInfoSnapshot CreateSnapshot() => new ModuleVariableInfoSnapshot(OutputNumber, TypeVariable, _extensionModuleUId);
    }
}
