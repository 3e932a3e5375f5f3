/*
 * Reacts to a change of an array variable's type by bringing the variable table, the catalog
 * section and the diagram blocks in line with the new shape. Handle collects the array, its
 * elements and the blocks bound to them before changing anything. It records an undo command while
 * history is recording, then updates port types, reshapes the elements when the ranges change and
 * retypes them when the element type changes. With the same number of dimensions, ranges are
 * updated slice by slice; a different dimension count deletes every element and recreates all
 * index combinations.
 */
namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Commands;
using DomainTemplates;
using Jalmenex.ProgrammableRelay.Events;
using Nevron.Diagram;
using Jalmenex.ProgrammableRelay;
using DomainLayer.VariableDescriptors;
using SchemeEditor;
using IHistoryManager = Jalmenex.ExternalInterfaces.HistoryManager;

internal sealed class ArrayTypeChangedHandler : IDomainEventHandler<ArrayTypeChangedEvent>
{
    private readonly DrawingDocument _drawingDocument;
    private readonly VariableInfoManager _variableManager;
    private readonly IUpdateVariablePanelNodeService _updateVariablePanelNode;
    private readonly IVariableReferenceService _variableReferenceService;

    public ArrayTypeChangedHandler(DrawingDocument drawingDocument, VariableInfoManager variableManager,
        IUpdateVariablePanelNodeService updateVariablePanelNode,
        IVariableReferenceService variableReferenceService)
    {
        _drawingDocument = drawingDocument;
        _variableManager = variableManager;
        _updateVariablePanelNode = updateVariablePanelNode;
        _variableReferenceService = variableReferenceService;
    }

    public void Handle(ArrayTypeChangedEvent @event)
    {
        // SingleOrDefault throws if two variables share the id; an unknown id, a non-array
        // variable or an unnamed array ends the handler with no change.
        var arrayVariable = _variableManager.GetVariables().SingleOrDefault(vi =>
                vi.UniqueId == @event.VariableInfoUid)
            as ArrayVariableInfo;
        if (arrayVariable == null || string.IsNullOrEmpty(arrayVariable.NameVariable))
        {
            return;
        }

        // Blocks that read or write the array as a whole; a null writer is dropped.
        var arrayElementReadingVariableElements = arrayVariable.GetReadVariables()
            .Concat(new[] { arrayVariable.WritingElement })
            .Where(item => item != null)
            .ToList();

        // Snapshot of the elements before this change; later steps keep using this list even after
        // elements are removed from the manager.
        var arrayElements = _variableManager.GetArrayElements(@event.VariableInfoUid)
            .OfType<BaseVariableInfo>()
            .ToList();

        // Blocks bound to individual elements are collected now, before any element is removed.
        List<Element> dependentArrayElementBlocks = arrayElements.SelectMany(item =>
                item.GetReadVariables().Concat(new[] { item.WritingElement }))
            .Where(item => item != null)
            .ToList();

        // The undo command is recorded only when a history manager is present and currently
        // recording.
        var historyManager = (IHistoryManager?)_drawingDocument.GetServiceOfType(typeof(IHistoryManager));
        if (historyManager != null && historyManager.Recorded)
        {
            historyManager.Record(new ChangedArrayTypeCommand(
                arrayVariable, @event.OldValue, @event.NewValue, this, _variableReferenceService));
        }

        if (arrayElementReadingVariableElements.Count > 0)
        {
            // Whole-array blocks take the array's current acceptable port type on all their ports.
            UpdateVariableElementsPortType(arrayElementReadingVariableElements, arrayVariable.AcceptablePortType);
        }

        if (!@event.OldValue.Ranges.SequenceEqual(@event.NewValue.Ranges))
        {
            // Catalog notifications are bracketed as one batch around all removals and additions,
            // paired with the end call below.
            _variableManager.Catalog.NotifyBatchOperationStarted();
            // With the same dimension count, only the per-dimension difference is applied, so
            // elements whose indexes survive are kept.
            if (@event.OldValue.Ranges.Count == @event.NewValue.Ranges.Count)
            {
                UpdateArrayElements(@event.NewValue, @event.OldValue, arrayVariable, arrayElements);
            }
            else
            {
                // The section that holds the array gets the links of new elements; when it is
                // null, no links change.
                VariableCatalogSection catalogSection = _variableManager.Catalog.GetSections(
                    (section) => section.VariableIds.Contains(arrayVariable.UniqueId)).FirstOrDefault();

                // Delete all elements
                foreach (var element in arrayElements.Where((arrayElement) =>
                             _variableManager.ContainsByUniqueId(arrayElement.UniqueId)))
                {
                    // The filter skips elements no longer in the manager; each removed element is
                    // also unlinked from the section.
                    _variableManager.Remove(element);
                    if (ContainsVariable(catalogSection, element))
                    {
                        _variableManager.Catalog.VariableRemoveLink(catalogSection, element.UniqueId);
                    }
                }

                // Create new elements
                var indexCombinations = @event.NewValue.GetAllIndexCombinations();
                // Every index combination of the new type gets an element, in the order
                // GetAllIndexCombinations yields them.
                foreach (IEnumerable<int> newIndexes in indexCombinations)
                {
                    AddArrayElement(newIndexes.ToArray(), arrayVariable, catalogSection);
                }
            }

            _variableManager.Catalog.NotifyBatchOperationEnded();
        }

        // On an element type change, every element in the snapshot is retyped and its panel image
        // refreshed; the blocks bound to elements then get a primitive port type of the new
        // element type.
        if (@event.OldValue.ElementType != @event.NewValue.ElementType)
        {
            foreach (BaseVariableInfo element in arrayElements)
            {
                element.TypeVariable = @event.NewValue.ElementType;
                _updateVariablePanelNode.UpdateNodeImageByVariable(element);
            }

            if (dependentArrayElementBlocks.Count > 0)
            {
                UpdateVariableElementsPortType(
                    dependentArrayElementBlocks,
                    new PrimitivePortDataType(@event.NewValue.ElementType));
            }
        }


        // Runs on every path past the early return, even when nothing changed.
        _drawingDocument.SmartRefreshAllViews();
        _drawingDocument.SetNeedUpdateProgram();
    }

    /// <summary>
    /// Each element is told the new data type first, then every one of its ports gets the full port
    /// type.
    /// </summary>
    private static void UpdateVariableElementsPortType(IEnumerable<Element> elements, PortDataType portDataType)
    {
        foreach (Element element in elements)
        {
            element.OnVariableTypeChanged(portDataType.DataType);
            foreach (PortConnection port in element.Ports)
            {
                port.TypeLine = portDataType;
            }
        }
    }

    /// <summary>
    /// Compares each dimension's old and new ranges, deleting slices before adding them. Example:
    /// old 1..5, new 3..8 deletes slices 1 and 2 (up to min(3-1, 5)) and adds 6 to 8 (from max(5+1,
    /// 3)). The min and max clamps keep disjoint ranges correct: old 1..3, new 5..7 deletes 1..3
    /// and adds 5..7.
    /// </summary>
    private void UpdateArrayElements(
        ArrayType newArrayType,
        ArrayType oldArrayType,
        ArrayVariableInfo arrayVariable,
        List<BaseVariableInfo> arrayElements)
    {
        VariableCatalogSection? catalogSection = _variableManager.Catalog.GetSections(
                (section) => section.VariableIds.Contains(arrayVariable.UniqueId))
            .FirstOrDefault();

        for (var i = 0; i < newArrayType.Ranges.Count; i++)
        {
            if (newArrayType.Ranges[i].StartIndex > oldArrayType.Ranges[i].StartIndex)
            {
                int lastIndex = Math.Min(newArrayType.Ranges[i].StartIndex - 1, oldArrayType.Ranges[i].EndIndex);
                for (int j = oldArrayType.Ranges[i].StartIndex; j <= lastIndex; j++)
                {
                    DeleteArrayElementsByRangeIndex(i, j, oldArrayType, catalogSection, arrayElements);
                }
            }

            if (newArrayType.Ranges[i].EndIndex < oldArrayType.Ranges[i].EndIndex)
            {
                int lastIndex = Math.Max(newArrayType.Ranges[i].EndIndex + 1, oldArrayType.Ranges[i].StartIndex);
                for (int j = lastIndex; j <= oldArrayType.Ranges[i].EndIndex; j++)
                {
                    DeleteArrayElementsByRangeIndex(i, j, oldArrayType, catalogSection, arrayElements);
                }
            }

            if (newArrayType.Ranges[i].StartIndex < oldArrayType.Ranges[i].StartIndex)
            {
                int lastIndex = Math.Min(oldArrayType.Ranges[i].StartIndex - 1, newArrayType.Ranges[i].EndIndex);
                for (int j = newArrayType.Ranges[i].StartIndex; j <= lastIndex; j++)
                {
                    AddArrayElementsByRangeIndex(i, j, newArrayType, catalogSection, arrayVariable);
                }
            }

            if (newArrayType.Ranges[i].EndIndex > oldArrayType.Ranges[i].EndIndex)
            {
                int lastIndex = Math.Max(oldArrayType.Ranges[i].EndIndex + 1, newArrayType.Ranges[i].StartIndex);
                for (int j = lastIndex; j <= newArrayType.Ranges[i].EndIndex; j++)
                {
                    AddArrayElementsByRangeIndex(i, j, newArrayType, catalogSection, arrayVariable);
                }
            }
        }
    }

    /// <summary>
    /// Removes every old element whose coordinate in the given dimension equals the index. Example:
    /// for old ranges 1..2 by 1..3, dimension 0 and index 2 select (2,1), (2,2) and (2,3). Elements
    /// are matched in the snapshot by their full index list, and combinations with no element are
    /// skipped.
    /// </summary>
    private void DeleteArrayElementsByRangeIndex(
        int currentRangeIndex,
        int elementIndex,
        ArrayType oldArrayType,
        VariableCatalogSection? catalogSection,
        List<BaseVariableInfo> arrayElements)
    {
        int[][] removeElementIndexes = oldArrayType.GetAllIndexCombinations()
            .Select(range => range.ToArray())
            .Where(range => range[currentRangeIndex] == elementIndex)
            .ToArray();

        for (var i = 0; i < removeElementIndexes.Length; i++)
        {
            var indexes = removeElementIndexes[i];
            var removeElement = arrayElements
                .OfType<ArrayElementVariableInfo>()
                .FirstOrDefault(
                    (item) => item.ElementIndexes.SequenceEqual(indexes));
            if (removeElement != null)
            {
                _variableManager.Remove(removeElement);
                if (ContainsVariable(catalogSection, removeElement))
                {
                    _variableManager.Catalog.VariableRemoveLink(catalogSection!, removeElement.UniqueId);
                }
            }
        }
    }

    /// <summary>
    /// Adds one slice of the new type, that is, every new combination with the given coordinate in
    /// that dimension; cells shared with another dimension's slice are skipped by AddArrayElement.
    /// </summary>
    private void AddArrayElementsByRangeIndex(
        int currentRangeIndex,
        int elementIndex,
        ArrayType newArrayType,
        VariableCatalogSection? catalogSection,
        ArrayVariableInfo arrayVariable)
    {
        int[][] indexes = newArrayType.GetAllIndexCombinations()
            .Select(range => range.ToArray())
            .Where(range => range[currentRangeIndex] == elementIndex)
            .ToArray();

        for (var i = 0; i < indexes.Length; i++)
        {
            AddArrayElement(indexes[i], arrayVariable, catalogSection);
        }
    }

    private void AddArrayElement(
        int[] indexes,
        ArrayVariableInfo arrayVariable,
        VariableCatalogSection? catalogSection)
    {
        // An existing element of this array with the same index list makes the call a no-op, so
        // overlapping slices add nothing twice.
        var existArrayElementVariable = _variableManager.GetVariables()
            .OfType<ArrayElementVariableInfo>()
            .FirstOrDefault(item => item is IArrayElementVariableInfo elementVariable &&
                                    elementVariable.ParentUniqueId == arrayVariable.UniqueId &&
                                    item.ElementIndexes.SequenceEqual(indexes));
        if (existArrayElementVariable != null)
        {
            return;
        }

        var arrayElementInfo = new ArrayElementVariableInfo(arrayVariable, indexes)
        {
            OwnerUniqueId = arrayVariable.OwnerUniqueId
        };

        // Placed after this array's element whose ElementIndex is one lower, or right after the
        // array variable if there is none.
        var insertAfterVariable = _variableManager
            .GetVariables(variable => variable is IArrayElementVariableInfo elementVariable &&
                                      elementVariable.ParentUniqueId == arrayVariable.UniqueId &&
                                      elementVariable.ElementIndex == arrayElementInfo.ElementIndex - 1)
            .FirstOrDefault() ?? arrayVariable;

        // The element is added, linked to the section if there is one and it is not yet linked,
        // and then moved next to its anchor.
        _variableManager.Add(arrayElementInfo);
        if (catalogSection != null && !catalogSection.VariableIds.Contains(arrayElementInfo.UniqueId))
        {
            _variableManager.Catalog.VariableCreateLink(catalogSection, arrayElementInfo.UniqueId);
        }

        _variableManager.ChangePosition(arrayElementInfo.UniqueId, insertAfterVariable.UniqueId);
    }

    /// <summary>
    /// A null section counts as not containing the variable.
    /// </summary>
    private static bool ContainsVariable(VariableCatalogSection? catalogSection, BaseVariableInfo variable)
    {
        return catalogSection != null && catalogSection.VariableIds.Contains(variable.UniqueId);
    }
}
