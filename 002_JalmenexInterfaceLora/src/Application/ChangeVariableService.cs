/*
 * Lets the user pick, through the host's variable selector, a different variable to bind to one of
 * three slots: the device's status variable, or the command or status variable of one LoRa
 * variable. Each method passes the current binding as the preselection and raises
 * DeviceVariablesChangedByOutsideEvent as soon as the selector returns. Only after that, and only
 * if something was chosen, does it replace the binding.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;
using Jalmenex.InterfaceLora.Domain;
using Jalmenex.InterfaceLora.Domain.Events;

namespace Jalmenex.InterfaceLora.Application
{
    internal sealed class ChangeVariableService
    {
        private readonly LoraDeviceModel _device;
        private readonly IModuleInterfaceHost _moduleInterfaceHost;

        public ChangeVariableService(LoraDeviceModel device, IModuleInterfaceHost moduleInterfaceHost)
        {
            _device = device;
            _moduleInterfaceHost = moduleInterfaceHost;
        }

        /// <summary>
        /// Returns Failure when the selector returns null, which leaves the device status variable
        /// unchanged; the event has already been raised by then.
        /// </summary>
        public Result ChangeStatusVariable()
        {
            IVariableDescriptor currentVariable = _device.StatusVariable;
            IVariableDescriptor? newVariable = _moduleInterfaceHost.SelectVariableDescriptor(
                [default(VariableType)],
                currentVariable);
            DomainEvents.Raise(new DeviceVariablesChangedByOutsideEvent());

            if (newVariable is null)
                return Result.Failure();

            _device.StatusVariable = newVariable;
            return Result.Success();
        }

        public void ChangeCommandVariable(Guid variableId)
        {
            // Throws InvalidOperationException when no variable of the device has this id. A
            // cancelled selection leaves the binding as it was and is not reported to the caller.
            LoraVariableModel variable = _device.Variables.FirstOrDefault(item => item.VariableId == variableId) ??
                                     throw new InvalidOperationException();
            IVariableDescriptor currentVariable = variable.CommandVariable;
            IVariableDescriptor? newVariable = _moduleInterfaceHost.SelectVariableDescriptor(
                [default(VariableType)],
                currentVariable);
            DomainEvents.Raise(new DeviceVariablesChangedByOutsideEvent());

            if (newVariable is not null)
                variable.CommandVariable = newVariable;
        }

        public void ChangeStatusVariable(Guid variableId)
        {
            LoraVariableModel variable = _device.Variables.FirstOrDefault(item => item.VariableId == variableId) ??
                                     throw new InvalidOperationException();
            IVariableDescriptor currentVariable = variable.StatusVariable;
            // Unlike the other two selections, the status variable of an individual variable is
            // limited to the UnsignedInteger type.
            IVariableDescriptor? newVariable = _moduleInterfaceHost.SelectVariableDescriptor(
                [VariableType.UnsignedInteger],
                currentVariable);
            DomainEvents.Raise(new DeviceVariablesChangedByOutsideEvent());

            if (newVariable is not null)
                variable.StatusVariable = newVariable;
        }
    }
}
