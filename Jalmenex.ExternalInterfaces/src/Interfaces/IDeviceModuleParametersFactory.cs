using System.Collections.Generic;
using Jalmenex.ProgrammableRelay.Helper;
using Jalmenex.ProgrammableRelay.LowLevelStructures;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Makes the parameters that an extension module of the device adds to the program.
    /// </summary>
    public interface IDeviceModuleParametersFactory
    {
        /// <summary>
        /// The parameters of the module from the parameters of its inputs and outputs; the
        /// generator facade builds what the module needs in the program. Null when the module adds
        /// no parameters.
        /// </summary>
        BaseModuleParameters CreateModuleParameters(IEnumerable<IParameter> inputParameters,
            IEnumerable<IParameter> outputParameters, IGeneratorFacade generatorFacade);
    }
}
