/*
 * Turns parameter descriptors into a tree of user catalog nodes built from the backslash-separated
 * path of the mapping parameter each descriptor resolves to. Generate resolves every descriptor's
 * address to a mapping parameter, sorts the pairs with VariableAddressComparer and groups
 * descriptors by the parameter's Path. Groups with no path are passed through as plain nodes. For
 * every other group, each path prefix becomes a catalog that is created once and kept in a
 * dictionary for the whole enumeration, so later groups reuse shared prefixes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Entities;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис, отвечающий за генерацию дерева пользовательских каталогов.
/// </summary>
public sealed class GenerateNodeCatalogsService : IGenerateNodeCatalogsService
{
    internal const string UserCatalogName = "USERCATALOG";

    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IVariableInfoRepository _variableInfoRepo;
    private readonly UniquePropertyNodeFullValueManager _fullValueManager;
    private readonly UniqueIdManager _catalogUIdManager;

    /// <summary>
    /// Инициализация через конструктор.
    /// </summary>
    public GenerateNodeCatalogsService(
        IMappingParameterRepository mappingParameterRepository,
        IVariableInfoRepository variableInfoRepo,
        UniquePropertyNodeFullValueManager fullValueManager,
        UniqueIdManager catalogUIdManager)
    {
        _mappingParameterRepository = mappingParameterRepository;
        _variableInfoRepo = variableInfoRepo;
        _fullValueManager = fullValueManager;
        _catalogUIdManager = catalogUIdManager;
    }

    /// <inheritdoc/>
    public IEnumerable<DescriptionItem> Generate(IParameterDescriptorRepository parameterDescriptorRepo, ProgramCode program)
    {
        var nodeCatalogs = new Dictionary<string, DescriptionItem>();
        var catalogNumber = 1;

        // Each descriptor is paired with the mapping parameter found at its real address; when
        // none is found Parameter is null and the descriptor falls into the null-key group.
        // GroupBy keeps the sorted order of each group's first item, so catalog numbers follow
        // that order.
        var groupQuery = parameterDescriptorRepo.LoadAll()
            .Select(item => (Descriptor: item, Parameter: _mappingParameterRepository.LoadByRealVariableAddress(GetAddressByParameterDescriptor(item), _variableInfoRepo, program)))
            .OrderBy(item => item, VariableAddressComparer.InstanceByParameter)
            .GroupBy(item => item.Parameter?.Path, item => item.Descriptor);

        foreach (var group in groupQuery)
        {
            // A group with no path gets no catalog: its descriptor nodes are yielded straight at
            // the top level.
            if (IsGroupWithoutCatalogs(group))
            {
                foreach (var descriptors in group)
                {
                    yield return descriptors.Node;
                }

                continue;
            }

            var index = 0;
            var ownerPath = string.Empty;

            // Walks the key one backslash at a time. For key A\B, IndexOf returns 1, path is A and
            // index moves to 2. The next search returns -1, so path is the whole key A\B and the
            // loop ends after that pass. ownerPath carries the previous prefix as the parent of
            // the next level.
            while (index >= 0)
            {
                index = group.Key.IndexOf('\\', index);
                var path = IsEndOfPath(index) ? group.Key : group.Key.Substring(0, index++);

                // An existing prefix only becomes the parent of the next level. If it is the full
                // key, as when group A follows group A\B, which already created A, this group's
                // nodes are added to it.
                var isAlreadyExistCatalog = nodeCatalogs.ContainsKey(path);
                if (isAlreadyExistCatalog)
                {
                    if (IsEndOfPath(index))
                    {
                        nodeCatalogs[path].Children.AddRange(group.Select(item => item.Node));
                    }

                    ownerPath = path;
                    continue;
                }

                // catalogNumber grows only when a new catalog is created, so the third new catalog
                // is named PR_USERCATALOG3 and DES_USERCATALOG3.
                var propertyName = $"PR_{UserCatalogName}{catalogNumber}";
                var descriptorName = $"DES_{UserCatalogName}{catalogNumber}";

                var nodeCat = NodeCatalogFactory.Create(propertyName, descriptorName);

                if (IsEndOfPath(index))
                {
                    nodeCat.Children.AddRange(group.Select(item => item.Node));
                }

                // Only catalogs without a parent are yielded themselves; nested catalogs are
                // reached through their parent's Children.
                if (ownerPath == string.Empty)
                {
                    yield return nodeCat;
                }

                // Every new catalog, nested or not, yields its PROPERTY node with a freshly
                // generated full value and its DESCRIPTOR node with a fresh unique id.
                yield return new PropertySection(new DescriptionItem("PROPERTY") { OpeningAttributes = propertyName })
                    .SetFullValue(_fullValueManager.Generate()).PropertyNode;

                yield return CreateDescriptorNode(path, descriptorName);

                nodeCatalogs.Add(path, nodeCat);

                if (nodeCatalogs.TryGetValue(ownerPath, out var parent))
                {
                    parent.Children.Add(nodeCat);
                }

                catalogNumber++;
                ownerPath = path;
            }
        }
    }

    private static bool IsEndOfPath(int index)
    {
        return index < 0;
    }

    private static VariableLocation GetAddressByParameterDescriptor(ParameterDescriptor descriptor)
    {
        var address = descriptor.Node.GetPropertyAttribute("VALUE").ParseWithHexRecognitionAsInt();
        if (PropertySection.IsInputParameter(descriptor.PropertyNode))
        {
            return VariableLocation.FromInputOffset(address);
        }

        return VariableLocation.FromOutputOffset(address);
    }

    private DescriptionItem CreateDescriptorNode(string path, string descriptorName)
    {
        var descriptorSection = new DescriptorSection(new DescriptionItem("DESCRIPTOR") { OpeningAttributes = descriptorName })
            .SetUniqueId(_catalogUIdManager.GetNextId());

        // The display name is the last path segment. For A\B\C the last backslash is at 3, giving
        // Substring(4, 1), which is C. A path without a backslash is used whole.
        var lastSlashIndex = path.LastIndexOf('\\');
        var displayName = lastSlashIndex < 0 ? path : path.Substring(lastSlashIndex + 1, path.Length - lastSlashIndex - 1);

        if (!string.IsNullOrWhiteSpace(displayName))
        {
            descriptorSection.SetCurrentCultureDisplayName("\"" + displayName + "\"");
        }

        return descriptorSection.DescriptorNode;
    }

    private static bool IsGroupWithoutCatalogs(IGrouping<string, ParameterDescriptor> group)
    {
        if (string.IsNullOrEmpty(group.Key))
        {
            return true;
        }

        // A null or empty key means no catalog, but a key made only of spaces throws
        // InvalidOperationException.
        bool isEmpty = group.Key.Trim(' ').Length == 0;

        if (isEmpty)
        {
            throw new InvalidOperationException();
        }

        return false;
    }
}
