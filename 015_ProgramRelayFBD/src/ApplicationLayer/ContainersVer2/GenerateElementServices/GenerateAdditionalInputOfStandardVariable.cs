/*
 * Creates the helper elements for a standard variable that meets the additional-input
 * specification. It collects the variable's references, adding element references for arrays and
 * parent references for array elements. It takes the input type from the single container
 * reference if there is one, and stores a new AdditionalInputVariable. It then registers elements
 * with the DataCompiler: a copy into the variable at program begin when an internal read reference
 * exists, and an unused-variables holder at program end. Because Generate is an iterator, the
 * store and the additions happen only as the caller enumerates.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

/// <summary>
/// Генерирует необходимые элементы для дополнительных входных переменных стандартных переменных
/// </summary>
internal sealed class GenerateAdditionalInputOfStandardVariable : IGenerateAdditionalLogicElementsService
{
    
    private readonly IAdditionalVariableRepository _inputVariableRepository;

    private readonly IDetermineAdditionalVariableTypeService _determineAdditionalVariableType;

    private readonly ISpecification<BaseVariableInfo> _additionalInputSpecification;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="inputVariableRepository">Репозиторий</param>
    /// <param name="determineAdditionalVariableType">Сервис определения типа дополнительной переменной</param>
    public GenerateAdditionalInputOfStandardVariable(
        IAdditionalVariableRepository inputVariableRepository,
        IDetermineAdditionalVariableTypeService determineAdditionalVariableType)
    {
        _inputVariableRepository = inputVariableRepository;
        _determineAdditionalVariableType = determineAdditionalVariableType;

        // Built here, not injected. Together with the type test it decides whether the variable
        // gets any elements.
        _additionalInputSpecification = new AdditionalInputOfStandardVariableSpecification();
    }
    
    /// <inheritdoc />
    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // A variable that is not standard or fails the specification yields an empty sequence, and
        // nothing is stored.
        if (!(variableInfo is StandardVariableInfo standardVariableInfo) ||
            !_additionalInputSpecification.IsSatisfied(variableInfo))
        {
            yield break;
        }

        // ToList makes a mutable copy, so array references can be appended without touching the
        // variable's own list.
        var referencesContainer = standardVariableInfo.GetReferences().ToList();
        if (variableInfo is IArrayVariableInfo arrayVariableInfo)
        {
            referencesContainer.AddRange(arrayVariableInfo.GetElementsReferences());
        }

        if (variableInfo is IArrayElementVariableInfo arrayElementVariableInfo)
        {
            referencesContainer.AddRange(arrayElementVariableInfo.GetParentReferences());
        }

        var referencesFromContainer = referencesContainer
            .OfType<VariableReferenceFromContainer>().ToList();
        // Zero or one container reference is allowed. Two or more throw
        // ReferencesCountMoreOneException before anything is stored.
        if (referencesFromContainer.Count > 1)
        {
            throw new ReferencesCountMoreOneException();
        }
            
        //Собираем входную переменную
        var typeVariable = referencesFromContainer
            .Select(item => _determineAdditionalVariableType.GetByReferenceFromContainer(item))
            .DefaultIfEmpty(variableInfo.TypeVariable)
            .First();
        // Type example: one container reference gives the type from the type service. With no
        // container reference, DefaultIfEmpty falls back to the variable's own TypeVariable.
        var containerInput = AdditionalInputVariable.FromStandardVariableInfo(standardVariableInfo, typeVariable);

        //Сохраняем
        _inputVariableRepository.Store(containerInput);

        //Создаем копирование в переменную, если требуется
        if (referencesContainer.Where(item => item.IsInternal())
            .Any(item => item.ReferenceAction == ReferenceAction.Read))
        {
            // If the compiler has no variable for this descriptor, the iteration ends here. The
            // input is already stored, but neither the copy nor the unused-variables element is
            // added.
            if (data.GetVariableByVariableDescriptor(standardVariableInfo) == null)
            {
                yield break;
            }

            var copyToVariable = ElementThatCopyToVariable
                .AsNotSimulated(containerInput, standardVariableInfo); 
            
            // The copy goes at program begin, while the unused-variables holder below goes at
            // program end.
            data.AddElementToProgramBegin(copyToVariable);
            yield return copyToVariable;
        }
        
        //Создаем неиспользуемые
        var elementThatContainsUnused = new ElementThatContainsUnusedVariables(containerInput);
        
        // Reached whether or not a copy was made, as long as the iteration did not stop above.
        data.AddElementToProgramEnd(elementThatContainsUnused);
        yield return elementThatContainsUnused;
    }
}
