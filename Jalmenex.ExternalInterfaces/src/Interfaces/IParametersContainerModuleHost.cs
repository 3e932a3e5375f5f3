using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the module that edits the parameter containers of the device.
    /// </summary>
    public interface IParametersContainerModuleHost : IModuleHost, IDeviceDescriptor
    {
        /// <summary>
        /// Files that describe the containers of the device instance, or the one container with
        /// the id.
        /// </summary>
        IEnumerable<string> GetSupportedContainerDescriptorFileNames(Guid deviceInstanceId, int containerId = -1);

        /// <summary>
        /// Reads the parameters from the device; the answer holds each with its value or error.
        /// </summary>
        Task<ModbusParameterResponce> ReadParameters(ModbusParameterRequest request);

        /// <summary>
        /// Writes the parameters to the device once its password is known.
        /// </summary>
        Task<Responce> WriteParameters(WritingModbusParameterRequest request);

        /// <summary>
        /// Makes the device take the Ethernet settings written to it.
        /// </summary>
        Task<Responce> ApplyEthernetSettings(ApplyEthernetSettingsRequest request);
    }
}
