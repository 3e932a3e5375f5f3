/*
 * Domain event raised when a slave device's reference to a bound variable is removed. It carries
 * the device model id and the variable id, and neither may be empty.
 */
using DomainTemplates;
using System;

namespace ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences
{
    internal sealed class VariableReferenceFromSlaveDeviceRemovedEvent : DomainEvent
    {
        public VariableReferenceFromSlaveDeviceRemovedEvent(Guid slaveDeviceModelUId, Guid bindingVariableUId)
        {
            // An empty Guid is rejected with ArgumentNullException, since a Guid value cannot be
            // null.
            if(slaveDeviceModelUId == default(Guid))
            {
                throw new ArgumentNullException(nameof(slaveDeviceModelUId));
            }

            if(bindingVariableUId == default(Guid))
            {
                throw new ArgumentNullException(nameof(bindingVariableUId));
            }

            SlaveDeviceModelUId = slaveDeviceModelUId;
            BindingVariableUId = bindingVariableUId;
        }

        public Guid SlaveDeviceModelUId { get; }

        public Guid BindingVariableUId { get; }
    }
}
