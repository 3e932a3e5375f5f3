/*
 * Works out the variable type of an additional variable from its container reference.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IDetermineAdditionalVariableTypeService
    {
        VariableType GetByReferenceFromContainer(VariableReferenceFromContainer reference);
    }
}
