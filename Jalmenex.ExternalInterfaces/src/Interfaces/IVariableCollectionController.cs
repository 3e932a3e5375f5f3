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

        /// <summary>
        /// Removes the interface with its devices and their variables from the project; throws
        /// InvalidOperationException when the project still uses one of them.
        /// </summary>
        void RemoveInterfaceInfo(IModelInfo interfaceModel);

        void AddDeviceInfo(IModelInfo deviceModel);

        IVariableDescriptor AddVariableDescriptorFromModel(IModbusDevice deviceInfo, IModbusDeviceVariable variableModel);

        bool CanChangeTypeVariable(Guid variableId, VariableType newType);

        /// <summary>
        /// Fails when the variable is still used in the project.
        /// </summary>
        Result RemoveVariable(IModbusDeviceVariable variableModel);
    }
}
