/*
 * Manages a tree of variable catalog sections and raises events for each kind of change: creation,
 * removal, renaming, index changes, variable links added or removed, and validation errors.
 * Sections are nested through the parent passed to TryCreate and read back through GetChildren.
 * The two Notify methods and the two BatchOperation events mark the start and end of a batch of
 * changes, so a started call should be paired with an ended one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace ProgramRelayFBD.DomainLayer.Helper;

public interface IVariablesCatalog
{
    event Action<VariableCatalogSection> SectionCreated;

    event Action<VariableCatalogSection> SectionRemoved;

    event Action<VariableCatalogSection> SectionRenamed;

    event Action<VariableCatalogSection> SectionIndexChanged;
    
    event Action<VariableCatalogSection, Guid> SectionVariableLinkAdded;
    
    event Action<VariableCatalogSection, Guid> SectionVariableLinkRemoved;
    
    event Action<ValidationException> VariablesCatalogValidationErrorFired;
    
    event Action BatchOperationStarted;
    
    event Action BatchOperationEnded;

    IEnumerable<VariableCatalogSection> GetSections(Func<VariableCatalogSection, bool> filter = null);

    IEnumerable<VariableCatalogSection> GetChildren(VariableCatalogSection parent);
    
    /// <summary>
    /// Reports success through the bool and returns the new section in the out parameter. name is
    /// marked NotNull, and deviceId is nullable.
    /// </summary>
    bool TryCreate([NotNull] string name, VariableMetaType variableMetaType, Guid? deviceId, VariableCatalogSection parent, out VariableCatalogSection catalogSection);

    void Rename([NotNull] VariableCatalogSection catalogSection, [NotNull] string newName);

    /// <summary>
    /// Declared internal, so it can be called only from within this assembly.
    /// </summary>
    internal void AddRange([NotNull] IEnumerable<VariableCatalogSection> catalogSections);
    
    void Remove([NotNull] VariableCatalogSection catalogSection);

    void VariableCreateLink([NotNull] VariableCatalogSection catalogSection, Guid variableUniqueId);
    
    void VariableRemoveLink([NotNull] VariableCatalogSection catalogSection, Guid variableUniqueId);

    void ChangeSectionIndex([NotNull] VariableCatalogSection sourceSection, int ix1, int ix2);

    /// <summary>
    /// Takes one variable id together with an array of ids that gives the order.
    /// </summary>
    void UpdateVariablesOrder(Guid sourceVarId, Guid[] varIdsOrder);

    void NotifyBatchOperationStarted();
    
    void NotifyBatchOperationEnded();
}
