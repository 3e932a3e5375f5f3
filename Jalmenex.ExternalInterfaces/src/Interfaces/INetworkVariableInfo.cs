using Jalmenex.ExternalInterfaces.Domain;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Project variable that shows a variable of a network device.
    /// </summary>
    public interface INetworkVariableInfo
    {
        IModbusDeviceVariable VariableModel { get; }

        /// <summary>
        /// Group name of the device that owns the variable.
        /// </summary>
        string GroupName { get; }

        NetworkVariableValuePointer GetValuePointer();
    }
}
