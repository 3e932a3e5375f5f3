namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

using DomainLayer.ContainersVer2;
using DomainLayer.ContainersVer2.Model;
using DomainLayer.ContainersVer2.Specifications;
using DomainLayer.SchemeModels.Elements;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Представляет класс, который на стадии сборки добавляет в программу:
/// - <see cref ="ElementThatCopyToVariable" />, записыающей значение стандартной переменной, в копию внешней,;
///     Данный элемент генерируется, если переменная имеет внутрреннее присваивание в одном из контейнеров.
/// - <see cref ="ElementThatContainsUnusedVariables" />,в который добавляет созданную дополнительную переменную.
///     Данный элемент генерируется всегда.
/// </summary>
internal sealed class GenerateAddititonalOutputOfStandardVaraible : IGenerateAdditionalLogicElementsService
{
    private readonly IAdditionalVariableRepository _additionalVariableRepository;

    private readonly ISpecification<BaseVariableInfo> _additionalOutputSpecification;

    internal GenerateAddititonalOutputOfStandardVaraible(IAdditionalVariableRepository additionalVariableRepository)
    {
        _additionalVariableRepository = additionalVariableRepository;
        _additionalOutputSpecification = new AdditionalOutputOfStandardVariableSpecification();
    }

    #region Implementation of IGenerateAdditionalLogicElementsService
    /// <inheritdoc cref="IGenerateAdditionalLogicElementsService.Generate" />
    public IEnumerable<Jalmenex.Compiling.IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // Only standard variables that meet the output specification are handled.
        if (variableInfo is not VariableInfo standardVariableInfo)
        {
            yield break;
        }

        if (!_additionalOutputSpecification.IsSatisfied(variableInfo))
        {
            yield break;
        }

        // All references count here, internal or not, unlike the input generator.
        var referencesToVariable = variableInfo.GetReferences().ToList(); // выбираем ссылки из переменных

        // Stored before anything is yielded; like the input generator, nothing runs until
        // enumeration.
        var outputVariable = AdditionalOutputVariable.FromStandardVariable(standardVariableInfo);

        _additionalVariableRepository.Store(outputVariable);

        // A copy is needed only when the variable is written or pulsed.
        if (referencesToVariable.Any(item => item.ReferenceAction == Jalmenex.ProgrammableRelay.ReferenceAction.Write ||
            item.ReferenceAction == Jalmenex.ProgrammableRelay.ReferenceAction.Pulse))
        {
            // дополнительно записываем данные во внутренние стандартные переменные
            var notSimulatedVariable = data.GetVariableByVariableDescriptor(outputVariable) ?? throw new InvalidOperationException();

            // Copies from the standard variable into the additional output; both must have
            // compiled counterparts or the build throws.
            var origCopyElement = ElementThatCopyToVariable.AsNotSimulated(
                data.GetVariableByVariableDescriptor(variableInfo) ?? throw new InvalidOperationException(),
                notSimulatedVariable);

            // Put at the end of the program so the copy sees the values written during that scan.
            data.AddElementToProgramEnd(origCopyElement);
            yield return origCopyElement;
        }

        // Always added, so the output variable is kept even when unused.
        var elementUnused = new ElementThatContainsUnusedVariables(outputVariable);
        data.AddElementToProgramEnd(elementUnused);
        yield return elementUnused;
    }
    #endregion
}
