/*
 * Removes one variable from the device through the host's variable collection controller. The
 * device is marked modified only when the removal succeeds.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.InterfaceLora.Domain;

namespace Jalmenex.InterfaceLora.Application
{
    internal sealed class DeleteVariableService
    {
        private readonly IModuleInterfaceHost _moduleInterfaceHost;
        private readonly LoraDeviceModel _deviceModel;

        public DeleteVariableService(LoraDeviceModel deviceModel,
            IModuleInterfaceHost moduleInterfaceHost)
        {
            _deviceModel = deviceModel;
            _moduleInterfaceHost = moduleInterfaceHost;
        }

        public Result DeleteByVariableId(Guid variableId)
        {
            IVariableCollectionController collectionController = _moduleInterfaceHost.GetVariableCollectionController();
            // The variable is looked up among the device's variables by id; an unknown id throws
            // InvalidOperationException rather than returning Failure.
            IModbusDeviceVariable variable = _deviceModel.GetDeviceVariables()
                                                 .FirstOrDefault(item => item.VariableId == variableId) ??
                                         throw new InvalidOperationException();

            // A failed removal returns a plain Failure with no reason and leaves IsModified as it
            // was.
            if (collectionController.RemoveVariable(variable).IsSuccess)
            {
                _deviceModel.IsModified = true;
                return Result.Success();
            }

            return Result.Failure();
        }
    }
}
