using System;
using DomainTemplates;
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineResources.ExternalComponents;
using ProgramRelayFBD.DomainLayer.OnlineResources.ST;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

/// <summary>
/// A component of the local library already stands in the project when the project holds the
/// same modification of it: a macro by its id and modification, an ST function or function block
/// by its modification label, a device template by its id, a visualization style when the screens
/// of the project hold it.
/// </summary>
public sealed class ComponentMetaDataAlreadyExistsSpecification : ISpecification<ComponentMetaDataBase>
{
    private readonly IDrawingDocumentRepository _drawingDocumentRepository;
    private readonly IDeviceTemplateRepository _deviceTemplateRepository;
    private readonly IFunctionRepository _functionRepository;
    private readonly IFunctionBlockRepository _functionBlockRepository;
    private readonly StyleInProjectSpecification _styleInProjectSpecification;

    public ComponentMetaDataAlreadyExistsSpecification(IDrawingDocumentRepository drawingDocumentRepository,
        IDeviceTemplateRepository deviceTemplateRepository,
        IFunctionRepository functionRepository,
        IFunctionBlockRepository functionBlockRepository,
        IModuleVisualization moduleVisualization,
        DeviceDescription deviceDescription)
    {
        _drawingDocumentRepository = drawingDocumentRepository ?? throw new ArgumentNullException(nameof(drawingDocumentRepository));
        _deviceTemplateRepository = deviceTemplateRepository ?? throw new ArgumentNullException(nameof(deviceTemplateRepository));
        _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
        _functionBlockRepository = functionBlockRepository ?? throw new ArgumentNullException(nameof(functionBlockRepository));
        _styleInProjectSpecification = new StyleInProjectSpecification(moduleVisualization, deviceDescription);
    }

    public bool IsSatisfied(ComponentMetaDataBase component)
    {
        return component switch
        {
            MacroMetaData macro => _drawingDocumentRepository.ContainsMacro(macro.UniqueId, macro.ModificationId),
            FunctionMetaData function => _functionRepository.ContainsByModificationLabel(function.ModificationLabel),
            FunctionBlockMetaData functionBlock => _functionBlockRepository.ContainsByModificationLabel(functionBlock.ModificationLabel),
            DeviceMetaData device => _deviceTemplateRepository.ContainsTemplate(device.UniqueId),
            ExternalComponentMetaData style => _styleInProjectSpecification.IsSatisfied(style.UniqueId),
            _ => false
        };
    }
}
