/*
 * Changes the data type of one Modbus device variable. It first asks the host's variable
 * collection controller whether the change is allowed and writes the new type only when the
 * controller agrees.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Application.Commands;
using Jalmenex.InterfaceLora.Properties;

namespace Jalmenex.InterfaceLora.Application
{
    internal sealed class ChangeVariableTypeService
    {
        private readonly IModuleInterfaceHost _moduleInterfaceHost;
        private readonly IModbusDevice _deviceModel;

        public ChangeVariableTypeService(IModbusDevice deviceModel,
            IModuleInterfaceHost moduleInterfaceHost)
        {
            _moduleInterfaceHost = moduleInterfaceHost;
            _deviceModel = deviceModel;
        }

        public Result ChangeType(ChangeVariableTypeCommand command)
        {
            IModbusDeviceVariable variable = _deviceModel.GetDeviceVariables()
                                                 .FirstOrDefault(item => item.VariableId == command.VariableId) ??
                                         throw new InvalidOperationException();
            // When the controller refuses, the type stays as it was and the Failure carries the
            // ShouldDeleteVariableReferences resource text. An unknown variable id has already
            // thrown InvalidOperationException before this check.
            if (!_moduleInterfaceHost.GetVariableCollectionController()
                    .CanChangeTypeVariable(command.VariableId, command.NewType))
                return Result.Failure(Resources.ShouldDeleteVariableReferences);

            variable.Type = command.NewType;
            return Result.Success();
        }
    }
}
