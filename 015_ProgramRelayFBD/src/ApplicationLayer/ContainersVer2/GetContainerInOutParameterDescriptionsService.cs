/*
 * Describes the extra mode parameter behind an input/output description. Both public methods are
 * iterators that yield nothing when ModeParamId is absent. Otherwise they load the named
 * container, find its descriptor section by ModeParamId, and yield one description tagged M0x06
 * that carries name, container, default, unique id, minimum and maximum. For a device
 * input/output, a linker value modifier can replace the default; it is found through the
 * parameter's current index and value in the container. All errors surface as
 * InvalidOperationException only when the sequence is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис для получения информации о входных/выходных дополнительных параметрах контейнеров.
/// </summary>
public class GetContainerInOutParameterDescriptionsService
{
    private readonly IContainerTemplateRepository _containerTemplateRepository;
    private readonly IFindParameterDescriptorService _findParameterDescriptorService;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;

    /// <summary>
    /// Инициализация через конструктор.
    /// </summary>
    /// <param name="containerTemplateRepository">Репозиторий шаблонов контейнера.</param>
    /// <param name="findParameterDescriptorService">Сервис поиска параметра по значению атрибута VALUE.</param>
    /// <param name="deviceDescriptionRepository">Репозиторий описаний устройств.</param>
    public GetContainerInOutParameterDescriptionsService(
        IContainerTemplateRepository containerTemplateRepository,
        IFindParameterDescriptorService findParameterDescriptorService,
        IDeviceDescriptionRepository deviceDescriptionRepository)
    {
        // Null container-template or find-parameter services are rejected here rather than at
        // first use.
        _containerTemplateRepository = containerTemplateRepository ??
                                       throw new ArgumentNullException(nameof(containerTemplateRepository));

        _findParameterDescriptorService =
            findParameterDescriptorService ??
            throw new ArgumentNullException(nameof(findParameterDescriptorService));

        _deviceDescriptionRepository = deviceDescriptionRepository;
    }

    /// <summary>
    /// Получить описание дополнительных параметров внешнего ввода/вывода устройства.
    /// </summary>
    public IEnumerable<IContainerInputOutputParameterDescription> GetByDeviceInputOutputDescription(
        InputOutputDescription inputOutputDescription,
        IFindNodeIndexService findNodeIndexService,
        IFindNodeValueService findNodeValueService,
        ILinkerEntriesRepository linkerEntriesRepository)
    {
        // Without a mode parameter there is nothing to describe, so the sequence is empty and the
        // container is never loaded.
        if (!inputOutputDescription.ModeParamId.HasValue)
        {
            yield break;
        }

        var container = _containerTemplateRepository.LoadContainerByName(inputOutputDescription.ContainerName, _deviceDescriptionRepository);

        var parameterSection = FindDescriptorSection(inputOutputDescription.ModeParamId.ToString(), inputOutputDescription, container.GetDescriptorsSections().GetItemWithChildren());

        // Для определения значения параметра, зависящего от параметра с идентификатором imputOutputDescription.ModeParamId,
        // необходимо получить его индекс по дескриптору и найти его значение в исходных данных по этому индексу.
        var parameterIndex = findNodeIndexService.FindByDescriptor(parameterSection.DescriptorNode, container);
        var parameterValue = findNodeValueService.FindByNodeIndex(parameterIndex, container);

        // The container must have exactly one variable name in the linker. None throws with
        // ContainerHasFewEntriesInLinker, and more than one makes SingleOrDefault throw. The link
        // point pairs that name with the parameter's index and current value.
        LinkPoint linkPoint = LinkPoint.AsContainerNodeWithValueAndIndex(
            linkerEntriesRepository.GetVariableNamesByContainerName(inputOutputDescription.ContainerName).SingleOrDefault()
            ?? throw new InvalidOperationException(string.Format(Resources.ContainerHasFewEntriesInLinker, inputOutputDescription.ContainerName)),
            parameterIndex,
            parameterValue);

        // These are the modifiers that target this link point. More than one is an error that
        // shows the link in both its index form and its value form. Exactly one supplies the
        // value, and none leaves modifierValue null.
        var modifiers = linkerEntriesRepository.GetDefaultValueModifierByLinkPoint(linkPoint).ToList();

        if (modifiers.Count > 1)
        {
            throw new InvalidOperationException(string.Format(Resources.FewModifiersInLinksSection, "M0x06", $"{linkPoint.ContainerName}:{linkPoint.NodeIndex}", linkPoint.ContainerName + ":" + linkPoint.Value));
        }

        string modifierValue = modifiers.SingleOrDefault()?.Value;

        // A modifier value takes precedence over the section's default value.
        yield return new ContainerInputOutputParameterDescription(
            parameterSection.Name,
            inputOutputDescription.ContainerName,
            modifierValue ?? parameterSection.GetDefaultValue(),
            parameterSection.GetUniqueId(),
            parameterSection.GetMinimumValue(),
            parameterSection.GetMaximumValue(),
            "M0x06");
    }

    /// <summary>
    /// Получить описание дополнительных параметров модуля расширения.
    /// </summary>
    /// <param name="inputOutputDescription">Модель описание дополнительного входа/выхода.</param>
    /// <returns>Коллекция описаний параметров контейнера, для которых нужно генерировать переменные.</returns>
    public IEnumerable<IContainerInputOutputParameterDescription> GetByExtensionModuleInputOutputDescription(
        InputOutputDescription inputOutputDescription)
    {
        if (!inputOutputDescription.ModeParamId.HasValue)
        {
            yield break;
        }

        var container = _containerTemplateRepository.LoadContainerByName(inputOutputDescription.ContainerName, _deviceDescriptionRepository);

        // Extension modules skip the linker lookup, so the section's own default value is used.
        var parameterSection = FindDescriptorSection(inputOutputDescription.ModeParamId.ToString(), inputOutputDescription, container.GetDescriptorsSections().GetItemWithChildren());

        yield return new ContainerInputOutputParameterDescription(
            parameterSection.Name,
            inputOutputDescription.ContainerName,
            parameterSection.GetDefaultValue(),
            parameterSection.GetUniqueId(),
            parameterSection.GetMinimumValue(),
            parameterSection.GetMaximumValue(),
            "M0x06");
    }

    /// <summary>
    /// Найти через сервис по значению в атрибуте VALUE.
    /// </summary>
    private DescriptorSection FindDescriptorSection(
        string parameterId,
        InputOutputDescription inputOutputDescription,
        IEnumerable<DescriptionItem> containerDescriptorsItems)
    {
        var parameterSection = _findParameterDescriptorService.FindByParameterId(
            parameterId,
            containerDescriptorsItems);

        // A missing section is an error naming the container and the id, so callers never receive
        // a null section.
        if (parameterSection == null)
        {
            throw new InvalidOperationException(
                string.Format(Resources.ContainerHasNoNodeWithModeParamIdError,
                    inputOutputDescription.ContainerName,
                    inputOutputDescription.ModeParamId));
        }

        return parameterSection;
    }
}
