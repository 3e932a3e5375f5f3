using System;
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
        private readonly RedefineInputOutputVariableTypeService _redefineService = new RedefineInputOutputVariableTypeService();

        public ModuleOutputVariableInfo(VariableType variableType, IDeviceModuleModelInfo deviceModule, int outputVariableIndex)
            : base(outputVariableIndex)
        {
            _extensionModuleUId = deviceModule.UniqueId;
            SetVariableType(variableType);
        }

        public ModuleOutputVariableInfo(ModuleVariableInfoSnapshot snapshot)
            : base(snapshot.VariableIndex)
        {
            _extensionModuleUId = snapshot.ExtensionModuleUId;
            SetVariableType(snapshot.DataType);
        }

        public Guid ExtensionModuleUId => _extensionModuleUId;

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            var variable = program.Generator.GetVariable(program.GetOutput(OutputNumber));
            if (variable == null)
            {
                throw new ProgrammableRelayException();
            }

            _redefineService.Redefine(TypeVariable, variable);

            return variable;
        }

        public override GlobalVariableIndex GetGlobalVariableIndex() => new GlobalVariableIndex(0, OutputNumber);

        public ModuleVariableInfoSnapshot CreateSnapshot() => new ModuleVariableInfoSnapshot(OutputNumber, TypeVariable, _extensionModuleUId);
    }
}
