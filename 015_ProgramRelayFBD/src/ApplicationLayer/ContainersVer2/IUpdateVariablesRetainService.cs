/*
 * Applies one update to a sequence of VariableInfo items.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface IUpdateVariablesRetainService
{
    void Update(IEnumerable<VariableInfo> variables);
}
