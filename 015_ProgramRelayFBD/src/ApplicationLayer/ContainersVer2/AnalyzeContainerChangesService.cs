using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Analyzes differences inside container parameters.
/// If there are no differences it stores or remove rolling back model.
/// <para>
/// Otherwise it adds/replace container changes model to common container
/// changes model repository.
/// </para>
/// </summary>
internal class AnalyzeContainerChangesService : IAnalyzeContainerChangesService
{
    private readonly IContainerChangesModelRepository _containerChangeModelsRepo;
    private readonly IContainerTemplateRepository _containerTemplateRepository;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
    private readonly IFindParameterDescriptorService _findParameterDescriptorService;

    /// <summary>
    /// Initializes a new instance of the <see cref="AnalyzeContainerChangesService"/> class.
    /// </summary>
    /// <param name="containerChangeModelsRepository">Container changes model repository.</param>
    /// <param name="containerTemplateRepository">Container templates repository.</param>
    /// <param name="deviceDescriptionRepository">Device description repository (for getting related container name).</param>
    /// <param name="findParameterDescriptorService">Service for finding complete parameter description node by id.</param>
    public AnalyzeContainerChangesService(
        IContainerChangesModelRepository containerChangeModelsRepository,
        IContainerTemplateRepository containerTemplateRepository,
        IDeviceDescriptionRepository deviceDescriptionRepository,
        IFindParameterDescriptorService findParameterDescriptorService)
    {
        _containerChangeModelsRepo = containerChangeModelsRepository
            ?? throw new ArgumentNullException(nameof(containerChangeModelsRepository));
        _containerTemplateRepository = containerTemplateRepository;
        _deviceDescriptionRepository = deviceDescriptionRepository;
        _findParameterDescriptorService = findParameterDescriptorService;
    }

    /// <summary>
    /// Analyzes container differences between current and previous container node catalog.
    /// </summary>
    /// <remarks>
    /// If contains changes - generates container changes model.
    /// If ***not*** contains changes
    ///     and container originally was modified.
    ///         - generate/replace rollback container model.
    ///     and container originally was not modified.
    ///         - remove container models for this container name.
    /// </remarks>
    /// <param name="differences">Node catalog differences obtained from autoloader.</param>
    /// <param name="containerName">Container name.</param>
    /// <param name="originallyModifiedContainerNames">Container names that are originally modified (have container change model).</param>
    /// <param name="deviceInstanceUId">Device instance unique id.</param>
    /// <returns>
    /// Sequence with container changes model or empty sequence.
    /// </returns>
    public IEnumerable<IModelInfo> AnalyzeByContainerDifferences(
        IEnumerable<DescriptionNodeValue> differences,
        string containerName,
        IEnumerable<string> originallyModifiedContainerNames,
        Guid deviceInstanceUId)
    {
        // Materialized once so the count checks below and the stored ContainerChanges share one
        // pass over the sequence.
        var differencesList = differences.ToList();

        // A container that already had a change model and now matches the stored values is rolled
        // back rather than dropped, so its earlier modification is undone.
        if (originallyModifiedContainerNames.Contains(containerName))
        {
            if (differencesList.Count == 0)
            {
                _containerChangeModelsRepo.StoreRollingBackModel(
                    new RollingBackContainerModel(deviceInstanceUId, containerName));
                // Nothing is yielded, so the caller gets an empty sequence whenever there are no
                // differences.
                yield break;
            }
        }
        else if (differencesList.Count == 0)
        {
            // A container with no earlier change model and no differences leaves no model behind
            // for this device.
            _containerChangeModelsRepo.RemoveAllByContainerName(containerName, deviceInstanceUId);
            yield break;
        }

        // Reached only when there are differences, whether or not the container was modified
        // before.
        yield return new ContainerChanges(containerName, differencesList);
    }

    /// <summary>
    /// Analyzes value from <paramref name="newValue"/> for the container parameter with
    /// <paramref name="parameterId"/> and changes/remove/reset
    /// container model in common container change model repository (<see cref="IContainerChangesModelRepository"/>).
    /// </summary>
    /// <param name="newValue">New value.</param>
    /// <param name="parameterId">Container parameter id.</param>
    /// <param name="containerName">Container name.</param>
    /// <param name="propertyName">Property name.</param>
    /// <param name="deviceInstanceUId">Device instance unique id.</param>
    /// <param name="saveContainerStoreModelsService">Service for saving container changes model/rolling back container model to storage.</param>
    public void AnalyzeByContainerParameterValue(
        string newValue,
        int parameterId,
        string containerName,
        string propertyName,
        Guid deviceInstanceUId,
        ISaveContainerStoreModelsService saveContainerStoreModelsService)
    {
        var containerDescriptor = _containerTemplateRepository.LoadContainerByName(containerName, _deviceDescriptionRepository);
        // The value held by the container template, used below to decide whether the new value is
        // a real change.
        string? newNodeValue = _findParameterDescriptorService
            .FindByParameterId(parameterId.ToString(), containerDescriptor.GetDescriptorsSections(), null)
            .DescriptorNode.GetPropertyValue(propertyName);

        IContainerModel containerModel =
            _containerChangeModelsRepo.LoadByContainerName(containerName, deviceInstanceUId);

        var changedValue = new DescriptionNodeValue(parameterId, propertyName, newValue);
        // Keeps every recorded change except the one for this parameter and property, so the new
        // value replaces it instead of being added twice.
        var nodeValues = GetContainerNodesExcept(changedValue, containerModel)
            .ToList();

        // Ordinal comparison: a value differing only in case or culture counts as a change. A
        // value equal to the template drops the entry, since the exclusion above already removed
        // it.
        if (!string.Equals(
                newNodeValue, newValue,
                StringComparison.Ordinal))
        {
            nodeValues.Add(changedValue);
        }

        List<IContainerModel> allModels =
                _containerChangeModelsRepo.LoadAllByDeviceInstanceId(deviceInstanceUId)
                .ToList();
        var containerChangesByContainerNameSpec = new ChangesByContainerNameSpecification(containerName);
        // Every model for this container is removed before one replacement is added, so the saved
        // list holds at most one model per container.
        allModels.RemoveAll(containerChangesByContainerNameSpec.IsSatisfied);

        // No remaining differences from the template means the container is back to its stored
        // state, so a rollback model is stored instead of an empty change set.
        if (nodeValues.Count == 0)
        {
            _containerChangeModelsRepo.StoreRollingBackModel(
                new RollingBackContainerModel(deviceInstanceUId, containerName));
        }
        else
        {
            IContainerModel containerChanges = new ContainerChanges(containerName, nodeValues);
            allModels.Add(containerChanges);
        }

        // Saves the whole device model list, not just this container, so the models of other
        // containers must stay in allModels.
        saveContainerStoreModelsService.SaveByDeviceInstance(deviceInstanceUId, allModels);
        return;

        static IEnumerable<DescriptionNodeValue> GetContainerNodesExcept(
            DescriptionNodeValue newNodeValue,
            IContainerModel? containerModel)
        {
            // With no earlier model there are no earlier changes to carry over.
            return containerModel is null
                ? Enumerable.Empty<DescriptionNodeValue>()
                : containerModel
                    .GetValues()
                    .Where(item => item.ParameterId != newNodeValue.ParameterId
                                   || !string.Equals(
                                       newNodeValue.PropertyName,
                                       item.PropertyName,
                                       StringComparison.Ordinal));
        }
    }
}
