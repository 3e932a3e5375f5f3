using System;
using DomainTemplates;
using Jalmenex.General.OnlineDescriptions;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.OnlineResources.Descriptors;
using ProgramRelayFBD.DomainLayer.ST;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources;

/// <summary>
/// A component of the online base is in the project when the project holds the same modification
/// of it: a macro by its id and modification, an ST function or function block by its
/// modification label, a device template by its id, a style as the style specification says.
/// </summary>
public sealed class OnlineComponentInProjectSpecification : ISpecification<ComponentManagerOnlineEntity>
{
    private readonly IDrawingDocumentRepository _drawingDocumentRepository;
    private readonly IDeviceTemplateRepository _deviceTemplateRepository;
    private readonly IFunctionRepository _functionRepository;
    private readonly IFunctionBlockRepository _functionBlockRepository;
    private readonly ISpecification<Guid> _styleInProjectSpecification;

    public OnlineComponentInProjectSpecification(IDrawingDocumentRepository drawingDocumentRepository,
        IDeviceTemplateRepository deviceTemplateRepository,
        IFunctionRepository functionRepository,
        IFunctionBlockRepository functionBlockRepository,
        StyleInProjectSpecification styleInProjectSpecification)
    {
        _drawingDocumentRepository = drawingDocumentRepository ?? throw new ArgumentNullException(nameof(drawingDocumentRepository));
        _deviceTemplateRepository = deviceTemplateRepository ?? throw new ArgumentNullException(nameof(deviceTemplateRepository));
        _functionRepository = functionRepository ?? throw new ArgumentNullException(nameof(functionRepository));
        _functionBlockRepository = functionBlockRepository ?? throw new ArgumentNullException(nameof(functionBlockRepository));
        _styleInProjectSpecification = styleInProjectSpecification ?? throw new ArgumentNullException(nameof(styleInProjectSpecification));
    }

    public bool IsSatisfied(ComponentManagerOnlineEntity component)
    {
        return component switch
        {
            OnlineMacro macro => _drawingDocumentRepository.ContainsMacro(macro.UniqueId, macro.ModificationId),
            OnlineStFunction function => _functionRepository.ContainsByModificationLabel(function.ModificationLabel),
            OnlineStFunctionBlock functionBlock => _functionBlockRepository.ContainsByModificationLabel(functionBlock.ModificationLabel),
            OnlineLibraryNetDevice device => _deviceTemplateRepository.ContainsTemplate(device.UniqueId),
            OnlineVisualizationStyle style => _styleInProjectSpecification.IsSatisfied(style.UniqueId),
            _ => false
        };
    }
}
