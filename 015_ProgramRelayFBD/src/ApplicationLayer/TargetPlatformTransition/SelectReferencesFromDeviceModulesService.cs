/*
 * Finds the variable references that point at the given device modules. For every module it
 * queries all variables and takes, from each variable, the first reference whose target equals
 * that module. Variables without such a reference are dropped. The query is lazy and reflects the
 * variables present when it is enumerated.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.TargetPlatformTransition;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.TargetPlatformTransition;

public class SelectReferencesFromDeviceModulesService : ISelectReferencesFromDeviceModulesService
{
    private readonly IVariableManager _variableManager;

    public SelectReferencesFromDeviceModulesService(IVariableManager variableManager)
    {
        _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
    }

    public IEnumerable<BaseReferenceToVariableDescriptor> SelectReferencesFrom(IEnumerable<IDeviceModuleModelInfo> modules)
    {
        // Only one reference per variable and module is kept, so a variable that references the
        // same module twice contributes a single entry.
        return modules.SelectMany(model => _variableManager.GetVariables(null)
                .Select(variable => variable.GetReferences()
                    .FirstOrDefault(referenceItem => referenceItem.EqualsTarget(model)))
                .Where(reference => reference is not null));
    }
}
