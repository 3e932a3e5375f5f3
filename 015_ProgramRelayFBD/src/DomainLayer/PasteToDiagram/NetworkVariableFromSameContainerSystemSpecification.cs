/*
 * Checks a variable against the device description's container version. A variable that is not a
 * network variable always passes. A network variable passes only if its model type fits that
 * version.
 */
using System;
using Jalmenex.InterfaceRs485.Models;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.PasteToDiagram
{
    internal sealed class NetworkVariableFromSameContainerSystemSpecification
        : DomainTemplates.ISpecification<BaseVariableInfo>
    {
        private readonly DeviceDescription _deviceDescription;

        public NetworkVariableFromSameContainerSystemSpecification(DeviceDescription deviceDescription)
        {
            _deviceDescription = deviceDescription;
        }

        public bool IsSatisfied(BaseVariableInfo variable)
        {
            var networkVariable = variable as NetworkVariableInfo;
            if (networkVariable == null)
            {
                return true;
            }

            // Versions 0 and 1 need an Rs485VariableModel and version 2 needs a
            // SlaveModeVariableModel, so a version-2 device rejects an Rs485VariableModel
            // variable. Any other version throws.
            switch (_deviceDescription.DeviceFamily.VersionContainers)
            {
                case 0:
                case 1:
                    return networkVariable.VariableModel is Rs485VariableModel;
                case 2:
                    return networkVariable.VariableModel is SlaveModeVariableModel;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
