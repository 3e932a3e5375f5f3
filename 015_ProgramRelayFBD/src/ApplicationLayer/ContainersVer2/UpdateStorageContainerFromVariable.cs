/*
 * For a variable written by a store element, adds an element that updates the storage container
 * from it and appends it to the end of the compiled program. Generate rejects a variable written
 * both externally and by a document element, then asks
 * UpdateStorageContainerFromVariableSpecification whether an update is needed. Next it resolves
 * the ElementVarSTORE writer, falling back to the parent's writer for an array element. The update
 * element is built from the writer's intermediate index when its root path is a temporary
 * variable, or from the variable info otherwise, and both use the writer's tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис, отвечающий за генерацию дополнительных блоков,
/// синхронизирующих данные в хранилищах с данными контейнера с переменными.
/// </summary>
public sealed class UpdateStorageContainerFromVariable : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _inputVariableRepository;

    /// <summary>
    /// Инициализация через конструктор.
    /// </summary>
    public UpdateStorageContainerFromVariable(IAdditionalVariableRepository inputVariableRepository)
    {
        _inputVariableRepository = inputVariableRepository;
    }

    /// <inheritdoc/>
    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        var references = variableInfo.GetReferences().ToList();

        var varOutTypeReference = references
            .OfType<VariableReferenceFromDocument>()
            .FirstOrDefault(item => item.ReferenceAction == ReferenceAction.Write);

        // check referenceOutType from network varOut and other
        if (references.Any(item => item.IsExternal() && item.ReferenceAction == ReferenceAction.Write)
            && varOutTypeReference != null)
        {
            // The offending document element is passed as a one-item list of nodes.
            throw new CompilerException(
                Resources.VariableValueWillBeRewritten,
                new List<Nevron.Dom.INNode> { varOutTypeReference.Element });
        }

        // not need for structure elements here, because varOut
        // will link stuct element to parent comlete structure
        var isAbleToGenerateElementThatUpdateStorageContainer = UpdateStorageContainerFromVariableSpecification.Instance.IsSatisfied(variableInfo);

        if (!isAbleToGenerateElementThatUpdateStorageContainer)
        {
            yield break;
        }

        var writingElement = GetWritingElement(variableInfo);

        var elementThatUpdateStorageContainerParameter = CreateElementThatUpdateStorageContainer(
            variableInfo,
            writingElement,
            data);

        // The element is added to the program during enumeration, just before it is yielded.
        data.AddElementToProgramEnd(elementThatUpdateStorageContainerParameter);
        yield return elementThatUpdateStorageContainerParameter;
    }

    /// <summary>
    /// An array element without its own ElementVarSTORE falls back to its parent's. Any other
    /// writer, or a non-array variable without one, throws InvalidOperationException.
    /// </summary>
    private static ElementVarSTORE GetWritingElement(BaseVariableInfo variableInfo)
    {
        if (variableInfo.WritingElement is ElementVarSTORE varSTORE)
        {
            return varSTORE;
        }

        if (variableInfo is ArrayElementVariableInfo arrayInfo)
        {
            if (arrayInfo.Parent.WritingElement is ElementVarSTORE parentVarSTORE)
            {
                return parentVarSTORE;
            }
        }

        throw new InvalidOperationException();
    }

    private Element CreateElementThatUpdateStorageContainer(
        BaseVariableInfo variableInfo,
        ElementVarSTORE writingElement,
        DataCompiler data)
    {
        // A negative temporary-variable index for the writer's root path means the path is not a
        // temporary variable.
        bool IsVariableNotTemporal() => data.GetTemporaryVariableIndex(writingElement.GetPathToRootElement()) < 0;

        var tolerance = writingElement.GetTolerance();

        // For a temporary variable the update is built from the writer's intermediate index;
        // otherwise it is built from the variable info alone.
        if (!IsVariableNotTemporal())
        {
            return ElementThatUpdateStorageContainerParameter
                .FromTemporaryVariable(writingElement.GetIntermediateIndex(), variableInfo, tolerance, _inputVariableRepository);
        }

        return ElementThatUpdateStorageContainerParameter.From(variableInfo, tolerance, _inputVariableRepository);
    }
}
