/*
 * Gets a device element's parameters, preferring structure parameters when the properties object
 * implements IGetDeviceStructureParameters and otherwise using its plain device parameters.
 */
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer
{
    internal sealed class GetDeviceStructureParametersService
    {
        public IEnumerable<IParameter> Get(IDynamicElementProperties dynamicElementProperties, IDeviceParameterFactory parameterFactory)
        {
            var getStructure = dynamicElementProperties as IGetDeviceStructureParameters;
            // The fallback is also used when the structure call returns null.
            var parameters =
                getStructure?.GetStructureParameters(parameterFactory) ??
                dynamicElementProperties.GetDeviceParameters(parameterFactory);
            return parameters;
        }
    }
}
