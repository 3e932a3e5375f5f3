/*
 * Creates helper elements for a network variable that passes a composite specification. The
 * variable must have some reference, be a NetworkVariableInfo, and either have an external
 * reference or be in the compiled repository. It must also pass the network-output check backed by
 * the mapping parameter repository. For such a variable it stores an
 * AdditionalNetworkOutputVariable whose type is UInt16 for bit arrays and otherwise the variable's
 * own type. It then appends to program end a copy from the variable into that output, followed by
 * an unused-variables holder. As an iterator, it does this work only when the result is
 * enumerated.
 */
using System.Collections.Generic;
using Jalmenex.Compiling;
using DomainTemplates;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences.Specifications;
using DomainTemplates.Specifications;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

/// <summary>
/// Сервис генерации дополнительных элементов для выходных переменных сетевого устройства
/// </summary>
internal sealed class GenerateAdditionalOutputOfNetworkVariable : IGenerateAdditionalLogicElementsService
{
    
    private readonly IAdditionalVariableRepository _additionalVariableRepo;

    /// <summary>
    /// Спецификация, необходимая для генерации дополнительных элементов для выходных переменных контейнера.
    /// </summary>
    private readonly ISpecification<BaseVariableInfo> _additionalOutputSpecification;
        
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="additionalVariableRepo">Репозиторий для дополнительных переменных</param>
    /// <param name="compilingVariableRepo">Репозиторий для компилируемых переменных</param>
    /// <param name="mappingParameterRepo">Репозиторий для параметров маппинга</param>
    public GenerateAdditionalOutputOfNetworkVariable(
        IAdditionalVariableRepository additionalVariableRepo,
        ICompilingVariableInfoRepository compilingVariableRepo,
        IMappingParameterRepository mappingParameterRepo)
    {
        _additionalVariableRepo = additionalVariableRepo;
        
        // The compiling and mapping repositories are used only inside this specification and are
        // not kept as fields.
        _additionalOutputSpecification = new AndSpecification<BaseVariableInfo>(
            VariableWithAnyReferenceSpecification.Instance, 
            new AndSpecification<BaseVariableInfo>(
                new VariableOfTypeSpecification<NetworkVariableInfo>(),
                new OrSpecification<BaseVariableInfo>(
                    new VariableWithAnyExternalReferences(),
                    new VariableIsCompiledSpecification(compilingVariableRepo))),
            new AdditionalOutputOfNetworkVariableSpecification(mappingParameterRepo));
    }

    /// <inheritdoc />
    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // The type test is repeated here to get a typed reference for the output constructor.
        if (!(variableInfo is NetworkVariableInfo networkVariableInfo) || 
            !_additionalOutputSpecification.IsSatisfied(variableInfo))
        {
            yield break;
        }
        
        var outputVariable = new AdditionalNetworkOutputVariable(
            networkVariableInfo,
            GetContainerInputTypeByVariable(networkVariableInfo));
        
        // Stored before the check below, so the output is already in the repository if that check
        // throws.
        _additionalVariableRepo.Store(outputVariable);
        
        // Both the output and the source must be known to the compiler. Otherwise
        // InvalidOperationException is thrown, where the input generator instead stops quietly.
        if (data.GetVariableByVariableDescriptor(outputVariable) == null ||
            data.GetVariableByVariableDescriptor(variableInfo) == null)
        {
            throw new System.InvalidOperationException();
        }
        
        // Copies from the network variable into the output, the opposite direction of the input
        // generator's copy.
        var copyToVariable = ElementThatCopyToVariable.AsNotSimulated(variableInfo, outputVariable);
        
        // The copy is always added here, with no check on reference actions, and it goes at
        // program end ahead of the holder.
        data.AddElementToProgramEnd(copyToVariable);
        yield return copyToVariable;

        //Создаем неиспользуемые
        var elementThatContainsUnused = new ElementThatContainsUnusedVariables(outputVariable);
        
        data.AddElementToProgramEnd(elementThatContainsUnused);
        yield return elementThatContainsUnused;
    }
    
    /// <summary>
    /// Example: a BitArray variable gets a UInt16 output, while any other type, such as UInt16
    /// itself, passes through unchanged.
    /// </summary>
    private static Jalmenex.ProgrammableRelay.VariableType GetContainerInputTypeByVariable(NetworkVariableInfo networkVariable) =>
        networkVariable.TypeVariable == Jalmenex.ProgrammableRelay.VariableType.BitArray
            ? Jalmenex.ProgrammableRelay.VariableType.UInt16
            : networkVariable.TypeVariable;
}
