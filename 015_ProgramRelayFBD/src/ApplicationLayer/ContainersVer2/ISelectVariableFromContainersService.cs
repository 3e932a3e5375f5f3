/*
 * Three selections of variable descriptors, each given a preferred type, the current descriptor
 * and an ISpecification over BaseVariableInfo that filters candidates. The simple-container and
 * complex-container single variants share one signature. The plural variant takes a sequence of
 * preferred types and returns a sequence of descriptors instead of one.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using System.Collections.Generic;
using DomainTemplates;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

public interface ISelectVariableFromContainersService
{
    IVariableDescriptor SelectVariableFromSimpleContainer(VariableType preferVariableType, IVariableDescriptor current, ISpecification<BaseVariableInfo> specification);
    IVariableDescriptor SelectVariableFromComplexContainer(VariableType preferVariableType, IVariableDescriptor current, ISpecification<BaseVariableInfo> variableSpecification);
    IEnumerable<IVariableDescriptor> SelectVariablesFromComplexContainer(IEnumerable<VariableType> preferVariableTypes, IVariableDescriptor current, ISpecification<BaseVariableInfo> variableSpecification);
}
