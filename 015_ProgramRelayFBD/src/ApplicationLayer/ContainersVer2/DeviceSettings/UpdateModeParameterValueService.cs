/*
 * Applies a new container parameter value by raising ParameterValueChangedEvent through
 * DomainEvents, so that handlers of that event can update the scheme and set IsPinTypeChanged.
 * Update reads the flag right after Raise, so a handler has to set it during that call. A value
 * that changed a pin type is accepted, as is any parameter that is not the mode parameter of an
 * input or output of the project's main device. Otherwise a ValidationResult carrying a message
 * with the parameter id is returned.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.DeviceSettings;

/// <summary>
/// Новое значение параметра контейнера прибора отдается обработчикам входов и выходов схемы;
/// параметр режима входа или выхода принимается, только если они сменили тип вывода элемента.
/// </summary>
internal sealed class UpdateModeParameterValueService : IContainerParameterUpdater
{
    private readonly DrawingDocument _projectDocument;
    private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

    public UpdateModeParameterValueService(DrawingDocument projectDocument, IProjectSettingsModelRepository projectSettingsModelRepo,
        IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        _projectDocument = projectDocument;
        _projectSettingsModelRepo = projectSettingsModelRepo;
        _deviceDescriptionRepository = deviceDescriptionRepository;
    }

    public ValidationResult Update(object value, int parameterId, Guid deviceInstanceUId)
    {
        var changedEvent = new ParameterValueChangedEvent(value, parameterId);
        DomainEvents.Raise(changedEvent);
        // The flag is checked first, so IsModeParameter runs only when no handler changed a pin
        // type.
        if (changedEvent.IsPinTypeChanged || !IsModeParameter(parameterId, deviceInstanceUId))
            return ValidationResult.Success;
        return new ValidationResult(string.Format("Режим входа или выхода (параметр {0}) не изменен: тип вывода элемента схемы нельзя сменить", parameterId));
    }

    /// <summary>
    /// Параметр режима входа или выхода основного прибора проекта.
    /// </summary>
    private bool IsModeParameter(int parameterId, Guid deviceInstanceUId)
    {
        // Without a project document, or for a device instance other than the main one, the
        // parameter is not treated as a mode parameter, and the value is accepted.
        if (_projectDocument == null || _projectSettingsModelRepo.GetMainDeviceInstance()?.UniqueId != deviceInstanceUId)
            return false;
        var description = _projectDocument.DeviceDescription;
        // A parameter is a mode parameter when any InputOutputDescription extension of an input or
        // output description has it as ModeParamId.
        return description.InputDescriptions.Concat(description.OutputDescriptions)
            .SelectMany(item => item.Extensions.OfType<InputOutputDescription>())
            .Any(item => item.ModeParamId == parameterId);
    }
}
