/*
 * Decides whether a container description node stands for a given program variable. IsSatisfied
 * first compares the node's VALUE attribute, read as an integer, with the variable's offset, and
 * only then lets the variable's storage area choose the rest of the test. For input and output
 * variables, IsInputNode looks up the node's PROPERTY name among the PROPERTY nodes of the
 * container descriptor's properties sections and asks PropertySection whether that property is an
 * input parameter.
 */
using DomainTemplates;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Узел контейнера, который описывает переменную программы: адрес в VALUE узла равен адресу
/// переменной, а свойство узла записываемо (вход) у входной переменной и не записываемо у
/// выходной. У переменных других областей сравнивается только адрес.
/// </summary>
public sealed class NodeThatDescribeVariableSpecification : ISpecification<DescriptionItem>
{
    private readonly VariableLocation _location;
    private readonly ContainerDescriptor _containerDescriptor;

    public NodeThatDescribeVariableSpecification(BaseVariable variable, ContainerDescriptor containerDescriptor)
        : this(VariableLocation.FromVariable(variable ?? throw new ArgumentNullException(nameof(variable))), containerDescriptor)
    {
    }

    public NodeThatDescribeVariableSpecification(VariableLocation location, ContainerDescriptor containerDescriptor)
    {
        _location = location ?? throw new ArgumentNullException(nameof(location));
        _containerDescriptor = containerDescriptor ?? throw new ArgumentNullException(nameof(containerDescriptor));
    }

    public bool IsSatisfied(DescriptionItem node)
    {
        var address = node?.GetPropertyAttribute("VALUE");
        // A null node or a node without VALUE never matches, whatever the storage area.
        if (address == null || address.ParseWithHexRecognitionAsInt() != _location.Offset)
        {
            return false;
        }

        switch (_location.Storage)
        {
            case StorageType.Input:
                return IsInputNode(node);
            case StorageType.Output:
                // A property name with no matching PROPERTY node counts as not input, so it
                // satisfies an output variable.
                return !IsInputNode(node);
            default:
                return true;
        }
    }

    private bool IsInputNode(DescriptionItem node)
    {
        var propertyName = node.GetPropertyValue("PROPERTY");
        // Names are compared ordinally, so case must agree exactly.
        var propertyNode = _containerDescriptor.GetPropertiesSections()
            .GetItemWithChildren()
            .GetNodes("PROPERTY")
            .FirstOrDefault(item => string.Equals(item.OpeningAttributes, propertyName, StringComparison.Ordinal));
        return propertyNode != null && PropertySection.IsInputParameter(propertyNode);
    }
}
