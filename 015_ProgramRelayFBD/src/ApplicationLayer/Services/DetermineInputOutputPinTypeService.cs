/*
 * Returns the description's PinType unchanged, for device and extension-module descriptions alike.
 */
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    public class DetermineInputOutputPinTypeService : IDetermineInputOutputPinTypeService
    {
        public VariableType DetermineByInOutDescription(InOutDescription inOutDescription)
        {
            return inOutDescription.PinType;
        }

        public VariableType DetermineByExtensionModuleInOutDescription(InOutDescription inOutDescription)
        {
            return inOutDescription.PinType;
        }
    }
}
