using System;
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
        private readonly RedefineInputOutputVariableTypeService _redefineService = new RedefineInputOutputVariableTypeService();

        public ModuleInputVariableInfo(VariableType variableType, IDeviceModuleModelInfo deviceModule, int inputVariableIndex)
            : base(inputVariableIndex)
        {
            _extensionModuleUId = deviceModule.UniqueId;
            SetVariableType(variableType);
        }

        public ModuleInputVariableInfo(ModuleVariableInfoSnapshot snapshot)
            : base(snapshot.VariableIndex)
        {
            _extensionModuleUId = snapshot.ExtensionModuleUId;
            SetVariableType(snapshot.DataType);
        }

        public Guid ExtensionModuleUId => _extensionModuleUId;

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            var variable = program.Generator.GetVariable(program.GetInput(InputNumber));
            _redefineService.Redefine(TypeVariable, variable);

            return variable;
        }

        public override GlobalVariableIndex GetGlobalVariableIndex() => new GlobalVariableIndex(0, InputNumber);

        public ModuleVariableInfoSnapshot CreateSnapshot() => new ModuleVariableInfoSnapshot(InputNumber, TypeVariable, _extensionModuleUId);
    }
}
