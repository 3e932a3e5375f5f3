/*
 * Builds the extra program elements for a standard variable that needs an additional input copy.
 * Generate stops early for variables that are not a standard VariableInfo or that fail the
 * additional-input specification. Otherwise it picks the new variable's type from its single
 * container reference, stores the variable in the repository, and may put a copy element at the
 * start of the program. It then adds an unused-variables element at the end. Generate is an
 * iterator, so none of this happens until the caller enumerates the result.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

using DomainLayer.ContainersVer2;
using DomainLayer.ContainersVer2.Model;
using DomainLayer.ContainersVer2.References;
using DomainLayer.ContainersVer2.Specifications;
using DomainLayer.SchemeModels.Elements;
using System.Collections.Generic;
using System.Linq;

using Exceptions = DomainLayer.ContainersVer2.Exceptions;

/// <summary>
/// Представляет класс, который на стадии сборки добавляет в программу:
/// - <see cref ="ElementThatCopyToVariable" />, записыающей значение внешней переменной, в копию стандартной, ей соответвтвующей;
///     Данный элемент генерируется, если переменная имеет внутрннее присваивание в одном из контейнеров.
/// - <see cref ="ElementThatContainsUnusedVariables" />,в который добавляет созданную дополнительную переменную.
///     Данный элемент генерируется всегда.
/// </summary>
internal sealed class GenerateAddititonalInputOfStandardVaraible : IGenerateAdditionalLogicElementsService
{
    /// <summary>
    /// Receives each additional input variable created by Generate; the store happens before any
    /// element is produced.
    /// </summary>
    private readonly IAdditionalVariableRepository _inputVariableRepository;
    /// <summary>
    /// Maps a container reference to the type the additional variable must have.
    /// </summary>
    private readonly IDetermineAdditionalVariableTypeService _determineAdditionalVariableType;

    /// <summary>
    /// Built in the constructor rather than injected; it decides which variables get an additional
    /// input at all.
    /// </summary>
    private readonly ISpecification<BaseVariableInfo> _additionalInputSpecification;

    public GenerateAddititonalInputOfStandardVaraible(IAdditionalVariableRepository inputVariableRepository, IDetermineAdditionalVariableTypeService determineAdditionalVariableType)
    {
        _inputVariableRepository = inputVariableRepository;
        _determineAdditionalVariableType = determineAdditionalVariableType;

        // Every instance checks variables against the same specification rule.
        _additionalInputSpecification = new AdditionalInputOfStandardVariableSpecification();
    }

    #region Implementation of IGenerateAdditionalLogicElementsService
    /// <inheritdoc cref="IGenerateAdditionalLogicElementsService.Generate" />
    public IEnumerable<Jalmenex.Compiling.IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // Variables of any other kind yield an empty sequence and leave the repository and program
        // untouched.
        if (variableInfo is not VariableInfo standardVariableInfo)
        {
            yield break;
        }

        // A variable that fails the specification also produces nothing and stores nothing.
        if (!_additionalInputSpecification.IsSatisfied(variableInfo))
        {
            yield break;
        }

        // Materialised once because the references are scanned twice: here for container
        // references and below for internal reads.
        var referencesToVariable = standardVariableInfo.GetReferences().ToList(); // выбираем ссылки на переменные
        var componentReferences = referencesToVariable.OfType<VariableReferenceFromContainer>().ToList();

        // At most one container reference is allowed; with two or more, enumeration throws before
        // anything is stored.
        if (componentReferences.Count > 1)
        {
            throw new Exceptions.ReferencesCountMoreOneException();
        }

        // With no container reference the variable's own TypeVariable is used; with exactly one,
        // the type comes from that reference through the type service.
        var variableType = componentReferences
            .Select(item => _determineAdditionalVariableType.GetByReferenceFromContainer(item))
            .DefaultIfEmpty(variableInfo.TypeVariable)
            .First();

        var containerInput = AdditionalInputVariable.FromStandardVariableInfo(standardVariableInfo, variableType);

        // Stored before the internal-read check, so the variable stays in the repository even if
        // generation stops at the null check below.
        _inputVariableRepository.Store(containerInput);

        // Only internal references that read the variable need the copy; internal writes alone
        // skip straight to the unused element.
        if (referencesToVariable.Where(item => item.IsInternal()).Any(item => item.ReferenceAction == Jalmenex.ProgrammableRelay.ReferenceAction.Read))
        {
            // дополнительно записываем данные во внутренние стандартные переменные
            var orgVariable = data.GetVariableByVariableDescriptor(standardVariableInfo);
            if (orgVariable is null)
            {
                // If the original variable is not found in the compiled data, enumeration ends
                // without adding the unused-variables element.
                yield break;
            }

            // Links the compiled variable of the new input with the original variable. The lookup
            // for the new input is not checked for null here.
            var orgCopyElement = ElementThatCopyToVariable.AsNotSimulated(
                data.GetVariableByVariableDescriptor(containerInput),
                orgVariable);

            // Goes to the start of the program, while the unused-variables element goes to the
            // end.
            data.AddElementToProgramBegin(orgCopyElement);
            // Each element is added to the data before it is yielded, so the caller receives
            // elements that are already part of the program.
            yield return orgCopyElement;
        }

        var elementUnused = new ElementThatContainsUnusedVariables(containerInput);
        // Reached only if generation was not cut short above; the element carries the new input
        // variable.
        data.AddElementToProgramEnd(elementUnused);
        yield return elementUnused;
    }
    #endregion
}
