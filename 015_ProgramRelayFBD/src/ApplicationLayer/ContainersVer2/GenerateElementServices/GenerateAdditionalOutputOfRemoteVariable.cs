/*
 * Creates helper outputs for a remote network variable that is in the compiled repository, in two
 * independent parts. If the variable passes the Modbus write check, it stores an
 * AdditionalOutputVariable built from the variable and generates elements for it. Separately, the
 * variable's model may be a RemoteVariableModel with a command variable id other than Guid.Empty.
 * If that id resolves in the compiled repository and has no additional output yet, it stores an
 * output built from that command variable and generates elements for it too.
 * CreateElementsByVariable appends a copy to program end only for an internal write reference,
 * then an unused-variables holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling;
using DomainTemplates;
using Jalmenex.General;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.GenerateElementServices;

/// <summary>
/// Генерация дополнительного выхода для удаленной переменной
/// </summary>
internal sealed class GenerateAdditionalOutputOfRemoteVariable : IGenerateAdditionalLogicElementsService
{
    
    private readonly IAdditionalVariableRepository _additionalVariableRepository;

    private readonly ICompilingVariableInfoRepository _compilingVariableInfoRepository;

    private readonly ISpecification<RemoteNetworkVariableInfo> _writeSpecification;
    
    private readonly ISpecification<BaseVariableInfo> _specification;
    
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="additionalVariableRepository">Репозиторий дополнительных переменных</param>
    /// <param name="compilingVariableInfoRepository">Репозиторий компилируемых переменных</param>
    public GenerateAdditionalOutputOfRemoteVariable(
        IAdditionalVariableRepository additionalVariableRepository,
        ICompilingVariableInfoRepository compilingVariableInfoRepository)
    {
        // Only this repository is checked at construction; a null here throws
        // ArgumentNullException.
        _additionalVariableRepository = additionalVariableRepository ?? throw new ArgumentNullException(nameof(additionalVariableRepository));
        _compilingVariableInfoRepository = compilingVariableInfoRepository;
        _writeSpecification = new WriteToVariableByModbusSpecification();
        
        _specification = new VariableIsCompiledSpecification(
            compilingVariableInfoRepository);
    }
    
    /// <inheritdoc />
    public IEnumerable<IBuildingElement> Generate(BaseVariableInfo variableInfo, DataCompiler data)
    {
        // Any other variable type yields nothing.
        if (variableInfo is not RemoteNetworkVariableInfo remoteVariableInfo) yield break;

        // The variable must be in the compiled repository before either part runs.
        if (!_specification.IsSatisfied(variableInfo)) yield break;
        
        // This part and the command-variable part below are not exclusive, so one remote variable
        // can yield elements for both outputs.
        if (_writeSpecification.IsSatisfied(remoteVariableInfo))
        {
            var outputVariable = AdditionalOutputVariable.FromRemoteVariable(remoteVariableInfo);
            
            _additionalVariableRepository.Store(outputVariable);

            foreach (var element in CreateElementsByVariable(variableInfo, outputVariable, data))
            {
                yield return element;
            }
        }
            
        //Ручные переменные
        if (!(remoteVariableInfo.VariableModel is DomainLayer.ContainersVer2.Master.RemoteVariableModel remoteVariableModel)) yield break;
        
        // Guid.Empty means no command variable is linked, so there is nothing more to generate.
        if (Equals(Guid.Empty, remoteVariableModel.VariableAsCommand)) yield break;
            
        // The command variable is looked up among compiled variables. If it is not found, the
        // iteration ends quietly.
        var variable = _compilingVariableInfoRepository.LoadByUniqueId(remoteVariableModel.VariableAsCommand);
            
        if (variable == null)
        {
            yield break;
        }

        // Checked by the command variable's UniqueId, so a command variable that already has an
        // additional output does not get a second one.
        if (_additionalVariableRepository.ContainsAdditionalOutputForVariableInfo(variable.UniqueId))
        {
            yield break;
        }
        
        // Converted with as, then passed to FromStandardVariable. The helper below receives the
        // looked-up variable as the copy source.
        var remoteOutputVariable = AdditionalOutputVariable.FromStandardVariable(
            variable as StandardVariableInfo);

        _additionalVariableRepository.Store(remoteOutputVariable);
        
        foreach (var element in CreateElementsByVariable(variable, remoteOutputVariable, data))
        {
            yield return element;
        }
    }

    /// <summary>
    /// Shared by both parts. A write reference triggers the copy, and the unused-variables holder
    /// is always added.
    /// </summary>
    private static IEnumerable<IBuildingElement> CreateElementsByVariable(
        BaseVariableInfo variableInfo,
        BaseVariableInfo outputVariable,
        DataCompiler data)
    {
        //Если есть запись, то нужно копировать переменные
        if (variableInfo.GetReferences().Any(item => 
            {
                // Only internal references with exactly Write count; ReadWrite does not.
                return item.IsInternal() &&
                    item.ReferenceAction == ReferenceAction.Write;
            }))
        {
            // Both descriptors must be known to the compiler, otherwise InvalidOperationException
            // is thrown. The output is already stored by then.
            if (data.GetVariableByVariableDescriptor(outputVariable) == null ||
                data.GetVariableByVariableDescriptor(variableInfo) == null)
            {
                throw new InvalidOperationException();
            }

            //Копирование записанной переменной в выход
            var copyToVariable = ElementThatCopyToVariable
                .AsNotSimulated(variableInfo, outputVariable);

            // The copy runs from the written variable into the output and is placed at program end
            // ahead of the holder.
            data.AddElementToProgramEnd(copyToVariable);
            yield return copyToVariable;
        }

        //Создаем неиспользуемые
        var elementThatContainsUnused = new ElementThatContainsUnusedVariables(outputVariable);
        
        // Added even when there is no write reference, so every stored output gets a holder.
        data.AddElementToProgramEnd(elementThatContainsUnused);
        yield return elementThatContainsUnused;
    }
}
