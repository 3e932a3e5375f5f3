/*
 * Pairs a component metadata snapshot with an array of device variables, ready to be turned into a
 * store model.
 */
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.DeviceTemplates.DomainLayer
{
    public sealed class DeviceMetaDataSnapshot
    {
        public ExternalInterfaces.ComponentMetaDataSnapshot ComponentMetaData { get; }
        public DeviceMetaDataVariable[] Variables { get; }
        
        public DeviceMetaDataSnapshot(
            ExternalInterfaces.ComponentMetaDataSnapshot componentMetaData, 
            IEnumerable<DeviceMetaDataVariable> variables)
        {
            ComponentMetaData = componentMetaData;
            // Each variable is rebuilt as a new object, so later edits to the source variables do
            // not reach this array.
            Variables = variables.Select(item => 
                new DeviceMetaDataVariable(
                        item.VariableName,
                        item.VariableDataType,
                        item.VariableRegister,
                        item.Comment)).ToArray();
        }
    }
}
