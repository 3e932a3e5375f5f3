/*
 * A device variables table: its device id and name, a change event, and selecting the tab that
 * holds a variable by id.
 */
using System;
namespace ProgramRelayFBD
{
    public interface IDeviceVariablesTable
    {
        Guid DeviceUniqueId { get; }
        string DeviceName { get; }
        
        event EventHandler OnDeviceChanged;

        void SelectTabByVariableUniqueId(Guid variableUniqueId);
    }
}
