/*
 * Gives a variable's node the mapping type of the container property behind the reference. It
 * loads the template container named by the reference's parameter and finds the parameter's
 * descriptor by its unique id. The node catalog entry whose DESCRIPTOR equals that descriptor's
 * name gives a PROPERTY name, and the PROPERTY section with those opening attributes supplies the
 * mapping type. When the descriptor or the property section is not found, the node is returned as
 * it came.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Узел переменной, связанной с параметром контейнера, получает отображение значения этого
/// параметра, чтобы свойство узла в логическом контейнере совпадало со свойством параметра.
/// </summary>
internal sealed class UpdateNodeThatDescribeVariableService : IUpdateNodeThatDescribeVariableService
{
    private readonly IContainerRepository _containerRepository;
    private readonly IFindParameterDescriptorService _findParameterDescriptorService;

    public UpdateNodeThatDescribeVariableService(IContainerRepository containerRepository, IFindParameterDescriptorService findParameterDescriptorService)
    {
        _containerRepository = containerRepository ?? throw new ArgumentNullException(nameof(containerRepository));
        _findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException(nameof(findParameterDescriptorService));
    }

    /// <summary>
    /// Параметр, которого нет в контейнере, узел не меняет.
    /// </summary>
    public NodeThatDescribeVariable UpdateByReferenceFromContainer(NodeThatDescribeVariable node, VariableReferenceFromContainer reference)
    {
        if (node == null) throw new ArgumentNullException(nameof(node));
        if (reference == null) throw new ArgumentNullException(nameof(reference));

        // The parameter's container name is turned into the template container's name before
        // loading, so the lookup runs against the template and not the named instance.
        var container = _containerRepository.LoadContainerByName(
            DescriptionItem.GetTemplateContainerName(reference.Parameter.ContainerName));
        // The parameter id is matched as text, so it is converted with ToString before the
        // descriptor sections are searched.
        var descriptor = _findParameterDescriptorService.FindByParameterId(
            reference.Parameter.ParameterUniqueId.ToString(), container.GetDescriptorsSections());
        if (descriptor == null)
        {
            return node;
        }

        // The first catalog item whose DESCRIPTOR equals the descriptor name wins, compared
        // ordinally; with no such item the null-conditional leaves propertyName null.
        var propertyName = container.GetNodeCatalogs()
            .GetItemWithChildren()
            .FirstOrDefault(item => string.Equals(item.GetPropertyValue("DESCRIPTOR"), descriptor.Name, StringComparison.Ordinal))
            ?.GetPropertyValue("PROPERTY");
        // PROPERTY sections are matched by their opening attributes against the property name,
        // ordinally and case-sensitively.
        var propertyNode = container.GetPropertiesSections()
            .GetItemWithChildren()
            .GetNodes("PROPERTY")
            .FirstOrDefault(item => string.Equals(item.OpeningAttributes, propertyName, StringComparison.Ordinal));

        // The mapping type is read through a PropertySection built over the found node, and the
        // node's own WithMappingType gives the result.
        return propertyNode == null ? node : node.WithMappingType(new PropertySection(propertyNode).MappingType);
    }
}
