using System;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Keeps the project's variables in step with the interfaces, devices and variables of the
    /// interface modules.
    /// </summary>
    public interface IVariableCollectionController
    {
        void AddInterfaceInfo(IModelInfo interfaceModel);

        void AddDeviceInfo(IModelInfo deviceModel);

        IVariableDescriptor AddVariableDescriptorFromModel(IModbusDevice deviceInfo, IModbusDeviceVariable variableModel);

        bool CanChangeTypeVariable(Guid variableId, VariableType newType);

        /// <summary>
        /// Fails when the variable is still used in the project.
        /// </summary>
        Result RemoveVariable(IModbusDeviceVariable variableModel);
    }
}
