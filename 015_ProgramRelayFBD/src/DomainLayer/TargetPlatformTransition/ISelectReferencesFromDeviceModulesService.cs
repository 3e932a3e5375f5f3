/*
 * Selects references to variable descriptors from the given device modules and returns them as a
 * sequence.
 */
using System.Collections.Generic;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.TargetPlatformTransition;

public interface ISelectReferencesFromDeviceModulesService
{
    IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFrom(IEnumerable<IDeviceModuleModelInfo> modules);
}
