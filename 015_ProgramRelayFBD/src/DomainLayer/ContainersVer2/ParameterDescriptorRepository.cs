/*
 * Holds parameter descriptors in two lists: ordinary ones, whose property nodes may be shared, and
 * ones with unique properties, which always keep their own node. Adding first rejects a descriptor
 * already present. An ordinary descriptor then reuses an existing node with matching flags, type
 * and size, and only a brand-new node must have opening attributes not used by any stored node.
 * Reads return the lists lazily, ordinary descriptors first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
  public sealed class ParameterDescriptorRepository
  {
    private readonly List<ParameterDescriptor> _parameters;
    private readonly List<ParameterDescriptor> _parametersWithUniqueProperties;

    public ParameterDescriptorRepository()
    {
      _parameters = new List<ParameterDescriptor>();
      _parametersWithUniqueProperties = new List<ParameterDescriptor>();
    }

    public void AddParameterDescriptor(ParameterDescriptor parameterDescriptor)
    {
      // Runs before the node lookup so a rejected duplicate is never altered.
      EnforceUniqueParameterInvariant(parameterDescriptor);
      var foundSameNode = FindSamePropertyNode(parameterDescriptor.PropertyNode);
      if (foundSameNode is not null)
      {
        // The descriptor is repointed at the existing node, so matching descriptors share one
        // instance.
        parameterDescriptor.PropertyNode = foundSameNode;
      }
      else
      {
        ValidateOpeningAttributes(parameterDescriptor.PropertyNode.OpeningAttributes);
      }
      
      _parameters.Add(parameterDescriptor);
    }
    
    public void AddParameterDescriptorWithUniqueProperty(ParameterDescriptor parameterDescriptor)
    {
      EnforceUniqueParameterInvariant(parameterDescriptor);
      ValidateOpeningAttributes(parameterDescriptor.PropertyNode.OpeningAttributes);
      _parametersWithUniqueProperties.Add(parameterDescriptor);
    }

    public IEnumerable<ParameterDescriptor> LoadAll()
    {
      return _parameters.Concat(_parametersWithUniqueProperties);
    }
    
    public IEnumerable<ParameterDescriptor> LoadWithNonUniqueProperties()
    {
      return _parameters;
    }
    
    public IEnumerable<ParameterDescriptor> LoadAllWithSortingByAddress()
    {
      return LoadAll().OrderBy(item => item, VariableAddressComparer.InstanceByParameter);
    }

    private DescriptionItem FindSamePropertyNode(DescriptionItem propertyNode)
    {
      // Only ordinary descriptors' nodes are searched. A flag is true when its property text
      // contains "YES" and false when missing; an unparsable SIZE such as "abc" becomes -1.
      return _parameters.Select(item => item.PropertyNode).FindPropertyNode(
        propertyNode.GetPropertyValue("READ")?.Contains("YES") ?? false,
        propertyNode.GetPropertyValue("WRITE")?.Contains("YES") ?? false,
        propertyNode.GetPropertyValue("OPERATIVE")?.Contains("YES") ??
        false,
        propertyNode.GetPropertyValue("KOMPLEX_TYPES")?.Contains("YES") ??
        false,
        propertyNode.GetPropertyValue("TYPE"),
        int.TryParse(
          propertyNode.GetPropertyValue("SIZE"),
          out var propertySize)
          ? propertySize
          : -1);
    }
    
    private void ValidateOpeningAttributes(string openingAttribute)
    {
      // Checks both lists with an exact, culture-invariant comparison.
      if (_parameters.Concat(_parametersWithUniqueProperties).Select(item => item.PropertyNode.OpeningAttributes)
        .Any(item => string.Equals(item, openingAttribute, StringComparison.InvariantCulture)))
      {
        throw new InvalidOperationException();
      }
    }
    
    private void EnforceUniqueParameterInvariant(ParameterDescriptor parameter)
    {
      // IndexOf matches by Equals, in both lists.
      if (_parameters.IndexOf(parameter) >= 0 || _parametersWithUniqueProperties.IndexOf(parameter) >= 0)
      {
        throw new InvalidOperationException();
      }
    }
  }
}
