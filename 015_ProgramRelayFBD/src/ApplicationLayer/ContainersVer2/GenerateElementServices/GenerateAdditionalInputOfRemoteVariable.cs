/*
 * Creates an additional input variable for a remote network variable that is read over Modbus and
 * is compiled, then adds program elements for it. Generation is lazy, so storing and adding happen
 * during enumeration. The order is: store the input, add an optional copy element at program
 * start, then add the unused-variables element at program end.
 */
using Jalmenex.Compiling;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

internal sealed class GenerateAdditionalInputOfRemoteVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _inputVariableRepository;
    private readonly DomainTemplates.ISpecification<BaseVariableInfo> _specification;
    private readonly DomainTemplates.ISpecification<RemoteNetworkVariableInfo> _remoteVariableSpecification;

    public GenerateAdditionalInputOfRemoteVariable(
        IAdditionalVariableRepository containerInputVariableRepository,
        ICompilingVariableInfoRepository compilingVariableInfoRepository)
    {
        _inputVariableRepository = containerInputVariableRepository;
        _specification = new VariableIsCompiledSpecification(compilingVariableInfoRepository);
        _remoteVariableSpecification = new ReadFromVariableByModbusSpecification();
    }

    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // All three checks must pass. The type test comes first so that both specifications
        // receive a RemoteNetworkVariableInfo.
        if (variableInfo is not RemoteNetworkVariableInfo remoteVariable || !_remoteVariableSpecification.IsSatisfied(remoteVariable) || !_specification.IsSatisfied(remoteVariable))
        {
            yield break;
        }

        var containerInput = AdditionalInputVariable.FromRemoteVariableInfo(remoteVariable);
        _inputVariableRepository.Store(containerInput);

        // The copy element is needed only when an internal reference writes the variable.
        if (variableInfo.GetReferences().Any(item => item.IsInternal() && item.ReferenceAction == ReferenceAction.Write))
        {
            // If data does not know the variable, generation stops quietly here. The input is
            // already stored, but neither element is added.
            if (data.GetVariableByVariableDescriptor(variableInfo) == null)
            {
                yield break;
            }

            var elementThatCopyToVariable = ElementThatCopyToVariable.AsNotSimulated(containerInput, variableInfo);
            data.AddElementToProgramBegin(elementThatCopyToVariable);
            yield return elementThatCopyToVariable;
        }

        var elementThatStoreUnusedVariables = new ElementThatContainsUnusedVariables(containerInput);
        data.AddElementToProgramEnd(elementThatStoreUnusedVariables);
        yield return elementThatStoreUnusedVariables;
    }
}
