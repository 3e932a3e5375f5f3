/*
 * Contract for a registry of loaded device targets, with lookup of the macro target, by parameter
 * value, by group name, or all but the macro.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer
{
    public interface ILoadedTargetRepository
    {
        void AddTarget(IDeviceTarget target);
        IDeviceTarget GetMacroTarget();
        IDeviceTarget GetTarget(string devParameterValue);
        IEnumerable<IDeviceTarget> GetAllTargetsButMacro();
        IEnumerable<IDeviceTarget> GetTargetsByGroupName(string groupName);
    }
}
