using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Keeps a variable retained only while every reference to it comes from inside the program:
/// references from devices, containers or visualization do not allow the variable to be kept in
/// memory, as the variable table refuses to set the flag for such a variable.
/// </summary>
public sealed class UpdateVariablesRetainService : IUpdateVariablesRetainService
{
    /// <param name="projectVersion">Version of the program that saved the project; the rule is the
    /// same for every version, so a project of an older one is brought to it as well.</param>
    public UpdateVariablesRetainService(Version projectVersion)
    {
    }

    public void Update(IEnumerable<VariableInfo> variables)
    {
        foreach (var variable in variables.Where(item => item.IsRetain && item.GetReferences().Any(reference => reference.IsExternal())))
        {
            variable.IsRetain = false;
        }
    }
}
