/*
 * Gathers, for every device extension module in the project settings, the container references
 * that project variables hold to that module. Each module triggers a fresh pass over all
 * variables. Each variable contributes at most its first matching VariableReferenceFromContainer
 * per module. The result is an eager list grouped by module, in the order the repository returns
 * the modules.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition
{
    public class SelectReferencesFromDeviceModulesService : ISelectReferencesFromDeviceModulesService
    {
        private readonly IVariableManager _variableManager;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public SelectReferencesFromDeviceModulesService(
            IVariableManager variableManager,
            IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _projectSettingsModelRepository = projectSettingsModelRepository ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
        }

        public IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFromDeviceModules()
        {
            var deviceModules = _projectSettingsModelRepository.GetDeviceExtensionModels();
            var referencesFromDeviceModules = new List<VariableReferenceFromContainer>();

            foreach (IDeviceModuleModelInfo deviceModule in deviceModules)
            {
                // FirstOrDefault yields null for variables with no reference to this module, and
                // the Where drops those entries. The null-forgiving operator on AddRange relies on
                // that filter. AddRange enumerates the query at once, so each pass uses the
                // current deviceModule.
                var referencesFromDeviceModule = _variableManager.GetVariables()
                    .Select(variable =>
                        variable.GetReferences()
                            .OfType<VariableReferenceFromContainer>()
                            .FirstOrDefault(item => item.DeviceInstanceId == deviceModule.UniqueId))
                    .Where(referenceFromDeviceModule => referenceFromDeviceModule is not null);
                referencesFromDeviceModules.AddRange(referencesFromDeviceModule!);
            }

            return referencesFromDeviceModules;
        }
    }
}
