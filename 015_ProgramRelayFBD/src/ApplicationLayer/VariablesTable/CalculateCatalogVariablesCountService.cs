/*
 * Counts how many variables a catalog section holds, either for one section alone or for a section
 * together with every section nested under it. A section whose UniqueId is the empty Guid stands
 * for the root. The root's own variables are the page variables that no catalog section lists,
 * while any other section uses its own VariableIds. In both cases array-element variables are left
 * out. The nested count walks the tree breadth-first from the request's root, then pops sections
 * off a stack so every child's total exists before its parent adds it.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal sealed class CalculateCatalogVariablesCountService
    {
        /// <summary>
        /// Supplies the catalog sections: Calculate passes a null filter, while CalculateWithNested
        /// filters by the request's meta type and device.
        /// </summary>
        private readonly IVariablesCatalog _variablesCatalog;
        /// <summary>
        /// Resolves ids to descriptors so that array-element variables can be excluded from counts.
        /// </summary>
        private readonly IVariableManager _variableManager;

        public CalculateCatalogVariablesCountService(IVariablesCatalog variablesCatalog, IVariableManager variableManager)
        {
            _variablesCatalog = variablesCatalog;
            _variableManager = variableManager;
        }

        public int Calculate(VariableCatalogSection catalogSection, IReadOnlyList<Guid> pageVariableUIds)
        {
            // The sections gathered here decide which page variables fall outside every section
            // when the root is counted.
            var catalogsOnPage = _variablesCatalog.GetSections(null).ToArray();

            return CalculateCatalogSectionVariablesCount(catalogSection, pageVariableUIds, catalogsOnPage);
        }

        public CalculateVariablesInCatalogResponse CalculateWithNested(CalculateVariablesInCatalogRequest request)
        {
            // Only sections matching the requested meta type and device take part, both as tree
            // nodes and when finding the root's unsectioned variables.
            var catalogsOnPage = _variablesCatalog
                    .GetSections((catalog) => 
                    catalog.VariableMetaType == request.VariableMetaType
                    && catalog.DeviceId == request.DeviceId).ToArray();

            Queue<VariableCatalogSection> sectionQueue = new Queue<VariableCatalogSection>();
            Stack<VariableCatalogSection> sectionStack = new Stack<VariableCatalogSection>();
            Dictionary<VariableCatalogSection, int> variablesCountBySection = new Dictionary<VariableCatalogSection, int>();
            Dictionary<VariableCatalogSection, IReadOnlyList<VariableCatalogSection>> childrenSectionsBySection =
                new Dictionary<VariableCatalogSection, IReadOnlyList<VariableCatalogSection>>();

            sectionQueue.Enqueue(request.RootSection);
            while (sectionQueue.Count > 0)
            {
                var section = sectionQueue.Dequeue();
                // Pushing in breadth-first order means that popping yields each section only after
                // all of its descendants.
                sectionStack.Push(section);

                // The root's children are the top-level sections with no parent; any other
                // section's children are those whose Parent is that section.
                var current = section == request.RootSection 
                    ? catalogsOnPage.Where(item => item.Parent == null).ToArray()
                    : catalogsOnPage.Where(item => item.Parent == section).ToArray();

                childrenSectionsBySection[section] = current;

                foreach (var childSection in current)
                {
                    sectionQueue.Enqueue(childSection);
                }
            }

            // Example: a root over A (3 own) and B (2 own), with C (1 own) under A, pops as C=1,
            // B=2, A=3+1=4, then root = its own count + 4 + 2.
            while (sectionStack.Count > 0)
            {
                var section = sectionStack.Pop();
                var count = CalculateCatalogSectionVariablesCount(section, request.PageVariableUIds, catalogsOnPage);
                variablesCountBySection[section] = count;

                // Aggregate without a seed throws on an empty sequence, hence the check; children
                // were popped earlier, so their totals are already in the dictionary.
                if (childrenSectionsBySection[section].Count > 0)
                {
                    variablesCountBySection[section] += childrenSectionsBySection[section]
                                                                .Select(item => variablesCountBySection[item])
                                                                .Aggregate((x, y) => (x + y));
                }
            }

            return new CalculateVariablesInCatalogResponse(variablesCountBySection);
        }

        private int CalculateCatalogSectionVariablesCount(VariableCatalogSection catalogSection, IReadOnlyList<Guid> pageVariableUIds, IReadOnlyList<VariableCatalogSection> catalogSections)
        {
            var variableIds = IsRootCatalog(catalogSection) ?
                GetRootCatalogVariableIds(pageVariableUIds, catalogSections) : catalogSection.VariableIds.ToList();

            // An id with no descriptor is not an array element, so it stays counted.
            variableIds.RemoveAll(id => _variableManager.GetVariableDescriptor(id) is IArrayElementVariableInfo);

            return variableIds.Count;
        }

        private static bool IsRootCatalog(VariableCatalogSection catalogSection)
        {
            // Only the empty Guid marks the root section.
            return catalogSection.UniqueId == Guid.Empty;
        }

        private static List<Guid> GetRootCatalogVariableIds(IReadOnlyList<Guid> pageVariableUIds, IReadOnlyList<VariableCatalogSection> sections)
        {
            // A page variable belongs to the root only when no given section lists it; every
            // section is scanned for each id.
            return pageVariableUIds
                    .Where(id => !sections.Any(section => section.VariableIds.Contains(id)))
                    .ToList();
        }
    }

    public class CalculateVariablesInCatalogResponse
    {
        /// <summary>
        /// Total per section; when produced by CalculateWithNested, it includes all of that
        /// section's nested sections.
        /// </summary>
        public IReadOnlyDictionary<VariableCatalogSection,int> VariablesCount { get; }

        public CalculateVariablesInCatalogResponse(IReadOnlyDictionary<VariableCatalogSection,int> variablesCount)
        {
            VariablesCount = variablesCount;
        }
    }

    public class CalculateVariablesInCatalogRequest
    {
        public VariableCatalogSection RootSection { get; }

        public IReadOnlyList<Guid> PageVariableUIds { get; }

        public VariableMetaType VariableMetaType { get; }

        /// <summary>
        /// Compared by equality with each section's DeviceId when CalculateWithNested filters
        /// sections.
        /// </summary>
        public Guid? DeviceId { get; }

        public CalculateVariablesInCatalogRequest(VariableCatalogSection rootSection,
                                                  IReadOnlyList<Guid> pageVariableUIds,
                                                  VariableMetaType variableMetaType,
                                                  Guid? deviceId)
        {
            RootSection = rootSection;
            PageVariableUIds = pageVariableUIds;
            VariableMetaType = variableMetaType;
            DeviceId = deviceId;
        }
    }
}
