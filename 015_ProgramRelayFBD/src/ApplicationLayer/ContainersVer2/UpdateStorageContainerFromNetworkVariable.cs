/*
 * For a variable written over the network, adds an element that updates the storage container from
 * that variable and appends it to the end of the compiled program. Generate first rejects a
 * variable written both externally and by a document element. It then checks the specification
 * built from the mapping repository and has the network-writing element build the update element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис, отвечающий за генерацию дополнительных блоков,
/// синхронизирующих данные в хранилищах с данными контейнера с переменными,
/// записываемыми по сети.
/// </summary>
public sealed class UpdateStorageContainerFromNetworkVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _inputVariableRepository;
    private readonly ISpecification<BaseVariableInfo> _useSaveCsBlockSpecification;

    /// <summary>
    /// Инициализация через конструктор.
    /// </summary>
    public UpdateStorageContainerFromNetworkVariable(
        IAdditionalVariableRepository inputVariableRepository,
        IMappingParameterRepository mappingParameterRepository)
    {
        _inputVariableRepository = inputVariableRepository;
        _useSaveCsBlockSpecification = new UpdateStorageContainerFromNetworkVariableSpecification(mappingParameterRepository);
    }

    /// <inheritdoc/>
    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        var references = variableInfo.GetReferences().ToList();

        // This is the first document reference that writes the variable. A CompilerException
        // pointing at its element is raised only when an external write also exists.
        var varOutTypeReference = references
            .OfType<VariableReferenceFromDocument>()
            .FirstOrDefault(item => item.ReferenceAction == ReferenceAction.Write);

        // check referenceOutType from network varOut and other
        if (references.Any(item => item.IsExternal() && item.ReferenceAction == ReferenceAction.Write)
            && varOutTypeReference != null)
        {
            throw new CompilerException(
                Resources.VariableValueWillBeRewritten,
                varOutTypeReference.Element);
        }

        // The conflict check runs first, so a conflict is reported even for variables the
        // specification would skip.
        if (!_useSaveCsBlockSpecification.IsSatisfied(variableInfo))
        {
            yield break;
        }

        // A variable passing the specification must be written by an ElementNetWriting; any other
        // writer throws InvalidOperationException.
        if (variableInfo.WritingElement is not ElementNetWriting writingElement)
        {
            throw new InvalidOperationException();
        }

        var elementThatUpdateStorageContainerParameter = writingElement.CreateElementThatUpdateStorageContainer(
            variableInfo,
            data,
            _inputVariableRepository);

        // The element is added to the program during enumeration, before being yielded, so nothing
        // is added unless the result is enumerated.
        data.AddElementToProgramEnd(elementThatUpdateStorageContainerParameter);
        yield return elementThatUpdateStorageContainerParameter;
    }
}
