/*
 * Creates helper output elements for a standard variable that meets the additional-output
 * specification. It collects references the same way as the input generator, adding element
 * references for arrays and parent references for array elements. It stores an
 * AdditionalOutputVariable built from the variable. If any reference writes or reads and writes,
 * it appends a copy from the variable into the output to program end, and it always appends an
 * unused-variables holder. As an iterator, it does this only when enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using Jalmenex.ProgrammableRelay;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

/// <summary>
/// Генерация необходимых элементов для дополнительных выходных переменных стандартных переменных
/// </summary>
internal sealed class GenerateAdditionalOutputOfStandardVariable : IGenerateAdditionalLogicElementsService
{
    
    private readonly IAdditionalVariableRepository _additionalVariableRepository;

    /// <summary>
    /// Спецификация, необходимая для генерации дополнительных элементов для выходных переменных контейнера.
    /// </summary>
    private readonly ISpecification<BaseVariableInfo> _additionalOutputSpecification;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="additionalVariableRepository">Репозиторий</param>
    internal GenerateAdditionalOutputOfStandardVariable(IAdditionalVariableRepository additionalVariableRepository)
    {
        _additionalVariableRepository = additionalVariableRepository;
        
        // Built here, not injected. Together with the type test it gates everything below.
        _additionalOutputSpecification = new AdditionalOutputOfStandardVariableSpecification();
    }

    /// <inheritdoc />
    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // A variable that is not standard or fails the specification yields nothing, and nothing
        // is stored.
        if (!(variableInfo is StandardVariableInfo standardVariableInfo) || 
            !_additionalOutputSpecification.IsSatisfied(variableInfo))
        {
            yield break;
        }
        
        // A mutable copy, so array element and parent references can be appended before the action
        // check.
        var references = standardVariableInfo.GetReferences().ToList();
        
        if (variableInfo is IArrayVariableInfo arrayVariableInfo)
        {
            references.AddRange(arrayVariableInfo.GetElementsReferences());
        }
        if (variableInfo is IArrayElementVariableInfo arrayElementVariableInfo)
        {
            references.AddRange(arrayElementVariableInfo.GetParentReferences());
        }
     
        // Stored before the compiler check below, so it stays stored even if that check throws.
        var outputVariable = AdditionalOutputVariable.FromStandardVariable(standardVariableInfo);
        
        _additionalVariableRepository.Store(outputVariable);
                        
        // Any reference with Write or ReadWrite counts, internal or external. For example, a
        // variable referenced only with Read gets just the unused-variables holder.
        if (references.Any(item => 
                item.ReferenceAction is ReferenceAction.Write or ReferenceAction.ReadWrite))
        {
            // Both descriptors must be known to the compiler, otherwise InvalidOperationException
            // is thrown.
            if (data.GetVariableByVariableDescriptor(outputVariable) == null ||
                data.GetVariableByVariableDescriptor(variableInfo) == null)
            {
                throw new System.InvalidOperationException();
            }
            
            // Copies from the standard variable into the output. The copy is placed at program end
            // before the holder.
            var copyToVariable = ElementThatCopyToVariable.AsNotSimulated(variableInfo, outputVariable);
        
            data.AddElementToProgramEnd(copyToVariable);
            yield return copyToVariable;
        }

        //Создаем неиспользуемые
        var elementThatContainsUnused = new ElementThatContainsUnusedVariables(outputVariable);
        
        // Always added after a successful store, whether or not a copy was made.
        data.AddElementToProgramEnd(elementThatContainsUnused);
        yield return elementThatContainsUnused;
    }
}
