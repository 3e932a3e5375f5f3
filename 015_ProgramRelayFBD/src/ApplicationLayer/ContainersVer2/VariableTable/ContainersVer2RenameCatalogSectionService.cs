/*
 * Renames a variables catalog section and, for network sections, keeps mapping parameter paths in
 * step with the catalog. Before the rename it walks the section and its network descendants
 * breadth-first. During that walk it collects the variables whose stored parameter path still
 * equals the path computed from the current catalog. After the rename, and only if the name
 * actually changed, it recomputes and stores the path of each collected variable. It then
 * refreshes the presenter for the selected variable. Any other section type is renamed with no
 * path work.
 */
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Helper;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable;

internal class ContainersVer2RenameCatalogSectionService : IRenameCatalogSectionService
{
    private readonly IVariablesCatalog _variablesCatalog;
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly VariableParameterPathProvider _variableParameterPathProvider;

    private readonly IMappingParameterPresenter _mappingParameterPresenter;

    public ContainersVer2RenameCatalogSectionService(
        IVariablesCatalog variablesCatalog,
        IMappingParameterRepository mappingParameterRepository,
        VariableParameterPathProvider variableParameterPathProvider, 
        IMappingParameterPresenter mappingParameterPresenter)
    {
        _variablesCatalog = variablesCatalog;
        _mappingParameterRepository = mappingParameterRepository;
        _variableParameterPathProvider = variableParameterPathProvider;
        _mappingParameterPresenter = mappingParameterPresenter;
    }

    public void Rename(VariableCatalogSection catalogSection, string newName)
    {
        // For a section of any other meta type only the catalog name changes; no stored parameter
        // paths are read or written.
        if (!ShouldRenameParameterPath(catalogSection))
        {
            _variablesCatalog.Rename(catalogSection, newName);
            return;
        }

        // The old name is kept so the result of the catalog rename can be checked, since the
        // catalog may leave the name as it was.
        string oldCatalogName = catalogSection.Name; 
        VariableCatalogSection[] networkCatalogSections = GetNetworkCatalogSections();
        // Ids must be gathered before the rename, because the match compares stored paths with
        // paths computed from the current catalog names, which the rename changes.
        Guid[] variableIds = GetVariableIdsToUpdateParameterPath(catalogSection, networkCatalogSections);

        _variablesCatalog.Rename(catalogSection, newName);

        // If the name is the same after the call, no paths are rewritten and the panel is not
        // refreshed.
        if (WasCatalogNotRenamed(oldCatalogName, catalogSection.Name))
        {
            return;
        }

        UpdateVariablesParameterPath(variableIds);
        UpdateSelectedVariablePanel();
    }

    private static bool ShouldRenameParameterPath(VariableCatalogSection catalogSection)
    {
        return catalogSection.VariableMetaType == VariableMetaType.Network;
    }

    private VariableCatalogSection[] GetNetworkCatalogSections()
    {
        return _variablesCatalog.GetSections(section
            => section.VariableMetaType == VariableMetaType.Network)
            .ToArray();
    }

    /// <summary>
    /// Breadth-first walk starting at the given section, with each network section whose Parent is
    /// the dequeued section queued next; only variables passing the path check are collected.
    /// </summary>
    private Guid[] GetVariableIdsToUpdateParameterPath(
        VariableCatalogSection catalogSection,
        VariableCatalogSection[] networkCatalogSections)
    {
        var variableIds = new List<Guid>();

        var catalogSectionsQueue = new Queue<VariableCatalogSection>();
        catalogSectionsQueue.Enqueue(catalogSection);

        while (catalogSectionsQueue.Count > 0)
        {
            var section = catalogSectionsQueue.Dequeue();

            IEnumerable<Guid> ids = section.VariableIds
                .Where(IsVariableParameterPathCorrespondToCatalogPath);

            variableIds.AddRange(ids);

            // All network sections are scanned for each dequeued section, with Parent compared
            // using ==.
            foreach (var childCatalog in networkCatalogSections.Where(catalog=>catalog.Parent == section))
            {
                catalogSectionsQueue.Enqueue(childCatalog);
            }
        }

        return variableIds.ToArray();
    }

    /// <summary>
    /// A variable is excluded when it has no stored parameter, its stored path is null, or its
    /// stored path differs from the computed one.
    /// </summary>
    private bool IsVariableParameterPathCorrespondToCatalogPath(Guid variableId)
    {
        MappingParameter parameter = _mappingParameterRepository.LoadByVariableUniqueId(variableId);

        if (parameter == null)
        {
            return false;
        }

        string parameterPath = _variableParameterPathProvider.GetParameterPath(variableId);

        return parameter.Path != null && parameter.Path.Equals(parameterPath);
    }

    private static bool WasCatalogNotRenamed(string oldCatalogName, string newCatalogName)
    {
        return oldCatalogName.Equals(newCatalogName);
    }

    private void UpdateVariablesParameterPath(Guid[] variableIds)
    {
        foreach (var id in variableIds)
        {
            MappingParameter parameter = _mappingParameterRepository.LoadByVariableUniqueId(id);

            // The provider is now called after the rename, so the stored path takes the new
            // catalog name; these ids passed the null-parameter check before the rename.
            parameter.Path = _variableParameterPathProvider.GetParameterPath(id);

            _mappingParameterRepository.Store(id, parameter);
        }
    }

    private void UpdateSelectedVariablePanel()
    {
        // The selected variable is reloaded whether or not it was among the updated ids.
        Guid selectedVariableId = _mappingParameterPresenter.GetSelectedVariableUniqueId();

        MappingParameter parameter = _mappingParameterRepository.LoadByVariableUniqueId(selectedVariableId);

        _mappingParameterPresenter.UpdateViewModel(parameter, selectedVariableId);
    }
}
