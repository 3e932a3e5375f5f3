using System.Collections.Generic;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the module that sets up the inputs and outputs of a device: the device, and the
    /// container parameters that set the mode of an input or output.
    /// </summary>
    public interface IInputOutputParameterHost : IModuleHost
    {
        DeviceDescription GetDeviceDescription();

        IEnumerable<IContainerInputOutputParameterDescription> GetInOutContainerParameterDescriptions(InputOutputDescription description);
    }
}
