using System.Collections.Generic;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Element properties that give the device parameters of their structure instead of their
    /// plain device parameters.
    /// </summary>
    public interface IGetDeviceStructureParameters
    {
        IEnumerable<IParameter> GetStructureParameters(IDeviceParameterFactory parameterFactory);
    }
}
