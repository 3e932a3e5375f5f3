using Jalmenex.General;
using Jalmenex.ProgrammableRelay;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the interface modules: their variables and the slots of the device.
    /// </summary>
    public interface IModuleInterfaceHost : IModuleHost, ISelectVariableDescriptor, IDeviceDescriptor
    {
        IVariableCollectionController GetVariableCollectionController();

        /// <summary>
        /// The first free slot, or a failure that says why there is none.
        /// </summary>
        Result<uint> GetFreeSlotNumber();
    }
}
