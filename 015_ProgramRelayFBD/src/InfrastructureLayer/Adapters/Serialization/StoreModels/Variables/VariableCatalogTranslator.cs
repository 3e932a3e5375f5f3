/*
 * Translates catalog sections between the domain tree and flat store models. To replaces the
 * parent reference with its id. From builds every section first and only then resolves parent ids
 * against them, so a child may come before its parent in the stored array.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

internal sealed class VariableCatalogTranslator
{
    #region Methods

    internal static VariableCatalogSectionStoreModel To(VariableCatalogSection catalogSection)
    {
        return new VariableCatalogSectionStoreModel
        {
            UniqueId = catalogSection.UniqueId,
            Name = catalogSection.Name,
            VariableMetaType = catalogSection.VariableMetaType,
            DeviceId = catalogSection.DeviceId,
            ParentUniqueId = catalogSection.Parent?.UniqueId,
            VariableIds = catalogSection.VariableIds.ToArray()
        };
    }

    internal static IEnumerable<VariableCatalogSection> From(VariableCatalogSectionStoreModel[]? catalogItemStores)
    {
        // A null array is treated as empty; duplicate UniqueId values make ToDictionary throw
        // ArgumentException.
        var catalogSections = (catalogItemStores ?? Array.Empty<VariableCatalogSectionStoreModel>()).ToDictionary(key => key.UniqueId,
            value => new
            {
                StoreItem = value,
                CatalogSection = From(value)
            });

        var sectionsWithParent = catalogSections.Where(t => t.Value.StoreItem.ParentUniqueId != null);
        foreach (var sectionWithParent in sectionsWithParent)
        {
            // A parent id that matches no stored section throws KeyNotFoundException.
            sectionWithParent.Value.CatalogSection.Parent = catalogSections[sectionWithParent.Value.StoreItem.ParentUniqueId!.Value].CatalogSection;
        }

        // The result holds every section, roots and children alike.
        return catalogSections.Values.Select(v => v.CatalogSection).ToList();
    }

    #endregion

    #region Private methods
    
    internal static VariableCatalogSection From(VariableCatalogSectionStoreModel storeModel)
    {
        var result = new VariableCatalogSection(storeModel.UniqueId, storeModel.Name, storeModel.VariableMetaType, storeModel.DeviceId);
        result.VariableIds.AddRange(storeModel.VariableIds);

        return result;
    }

    #endregion
}
