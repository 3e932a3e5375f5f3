/*
 * Accepts ordinary variables unconditionally. A service variable is accepted only when its name
 * appears in the device description's service variable list.
 */
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.DomainLayer.PasteToDiagram
{
    internal sealed class ServiceVariableNotSupportedSpecification : DomainTemplates.ISpecification<BaseVariableInfo>
    {
        private readonly DeviceDescription _deviceDescription;

        public ServiceVariableNotSupportedSpecification(DeviceDescription deviceDescription)
        {
            _deviceDescription = deviceDescription;
        }

        public bool IsSatisfied(BaseVariableInfo variable)
        {
            if (variable is ServiceVariableInfo)
            {
                // A null ServiceVariables list gives null rather than true, so the variable is
                // rejected. Names must match exactly, including case.
                return _deviceDescription.ServiceVariables?.Any(varName => varName == variable.NameVariable) == true;
            }

            return true;
        }
    }
}
