/*
 * Changes the index ranges of an array variable and brings its element variables in line with
 * them. Elements whose indexes fall outside the new ranges are deleted, and elements for newly
 * covered indexes are created. The new ranges come from parsing a string, while the element type
 * stays as it was. References that would break are first offered to the reference service for
 * removal, and if any remain, nothing changes. Element edits run inside a catalog batch
 * notification, and the array's type and the page are updated only afterwards.
 */
using System;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <summary>
    /// Сервис для изменения диапазона массива
    /// </summary>
    internal sealed class ChangeArrayRangeService
    {
        private readonly IVariableManager _variableManager;
        private readonly IVariableReferenceService _variableReferenceService;
        /// <summary>
        /// Creates one element variable for a given index combination.
        /// </summary>
        private readonly IAddArrayElementService _addRamVariableService;
        /// <summary>
        /// Deletes an element variable by id, with the page passed along.
        /// </summary>
        private readonly IDeleteVariableService _deleteVariableService;
        /// <summary>
        /// Turns the range text into one range per dimension.
        /// </summary>
        private readonly IArrayRangeParser _arrayRangeParser;

        public ChangeArrayRangeService(IVariableManager variableManager, IVariableReferenceService variableReferenceService,
                                            IAddArrayElementService addRamVariableService, IDeleteVariableService deleteVariableService,
                                            IArrayRangeParser arrayRangeParser)
        {
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _variableReferenceService =
                variableReferenceService ?? throw new ArgumentNullException(nameof(variableReferenceService));
            _addRamVariableService =
                addRamVariableService ?? throw new ArgumentNullException(nameof(addRamVariableService));
            _deleteVariableService =
                deleteVariableService ?? throw new ArgumentNullException(nameof(deleteVariableService));
            _arrayRangeParser = arrayRangeParser;
        }

        /// <summary>
        /// Изменяет диапазон индексов массива
        /// </summary>
        /// <param name="arrayVariableId"></param>
        /// <param name="newRangeAsString"></param>
        /// <param name="variablesPage"></param>
        public void ChangeRange(Guid arrayVariableId, string newRangeAsString, IArrayVariableTable variablesPage)
        {
            var arrayVariable = (_variableManager.GetVariableDescriptor(arrayVariableId) as ArrayVariableInfo) ?? throw new InvalidOperationException();
            // The elements are collected once, before any deletion, and the local helpers search
            // this fixed set.
            var arrayElements = _variableManager.GetVariables().OfType<ArrayElementVariableInfo>()
                                     .Where(elementVariable => elementVariable.ParentUniqueId == arrayVariable.UniqueId).ToArray();

            var oldArrayType = arrayVariable.ArrayType;
            var newArrayType = new ArrayType(oldArrayType.ElementType, _arrayRangeParser.ParseRange(newRangeAsString).ToArray());

            //если диапазон индексов не изменен, то выходим
            if (newArrayType.Equals(oldArrayType))
            {
                return;
            }

            // The same predicate decides which references are offered for removal and whether any
            // of them still block the change.
            if (arrayVariable.GetReferences().Union(arrayVariable.GetElementsReferences()).Any(IsIncompatibleReference))
            {
                _variableReferenceService.Edit(arrayVariable, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, variablesPage as System.Windows.Forms.IWin32Window, IsIncompatibleReference);
                if (arrayVariable.GetReferences().Union(arrayVariable.GetElementsReferences()).Any(IsIncompatibleReference))
                {
                    //если после удаления ссылки, вызывающие конфликт диапазонов, все равно есть, то выходим
                    return;
                }
            }


            // Both combination sets are computed from the types alone, before any edit, so the
            // deletions and additions below leave them unchanged.
            var newElementIndexCombinations = GetElementIndexCombinations(newArrayType);
            var oldElementIndexCombinations = GetElementIndexCombinations(oldArrayType);

            // The start and end notifications bracket every element deletion and creation below.
            _variableManager.Catalog.NotifyBatchOperationStarted();
            // With the same number of dimensions, each dimension is adjusted in turn, touching
            // only the indexes that enter or leave its range.
            if(newArrayType.Ranges.Count == oldArrayType.Ranges.Count)
            {
                for (int currentRangeIndex = 0; currentRangeIndex < newArrayType.Ranges.Count; currentRangeIndex++)
                {
                    // Example: going from old 0..3 to new 2..5 deletes 0..min(1,3) = 0..1 here,
                    // and the last case adds max(4,2)..5 = 4..5, leaving 2..5.
                    if (newArrayType.Ranges[currentRangeIndex].StartIndex > oldArrayType.Ranges[currentRangeIndex].StartIndex)
                    {
                        //удаляем все элементы, выходящие за новые границы
                        var end = Math.Min(newArrayType.Ranges[currentRangeIndex].StartIndex - 1, oldArrayType.Ranges[currentRangeIndex].EndIndex);
                        for (int elementIndex = oldArrayType.Ranges[currentRangeIndex].StartIndex; elementIndex <= end; elementIndex++)
                        {
                            DeleteElementsWithIndexEqualTo(currentRangeIndex, elementIndex);
                        }
                    }

                    if (newArrayType.Ranges[currentRangeIndex].EndIndex < oldArrayType.Ranges[currentRangeIndex].EndIndex)
                    {
                        //удаляем все элементы, выходящие за новые границы
                        var start = Math.Max(newArrayType.Ranges[currentRangeIndex].EndIndex + 1, oldArrayType.Ranges[currentRangeIndex].StartIndex);
                        for (int elementIndex = start; elementIndex <= oldArrayType.Ranges[currentRangeIndex].EndIndex; elementIndex++)
                        {
                            DeleteElementsWithIndexEqualTo(currentRangeIndex, elementIndex);
                        }
                    }

                    if (newArrayType.Ranges[currentRangeIndex].StartIndex < oldArrayType.Ranges[currentRangeIndex].StartIndex)
                    {
                        //создаем все элементы, которые должны войти в границы массива
                        var end = Math.Min(oldArrayType.Ranges[currentRangeIndex].StartIndex - 1, newArrayType.Ranges[currentRangeIndex].EndIndex);
                        for (int elementIndex = newArrayType.Ranges[currentRangeIndex].StartIndex; elementIndex <= end; elementIndex++)
                        {
                            AddElementsWithIndexEqualTo(currentRangeIndex, elementIndex);
                        }
                    }

                    if (newArrayType.Ranges[currentRangeIndex].EndIndex > oldArrayType.Ranges[currentRangeIndex].EndIndex)
                    {
                        //создаем все элементы, которые должны войти в новые границы 
                        var start = Math.Max(oldArrayType.Ranges[currentRangeIndex].EndIndex + 1, newArrayType.Ranges[currentRangeIndex].StartIndex);
                        for (int elementIndex = start; elementIndex <= newArrayType.Ranges[currentRangeIndex].EndIndex; elementIndex++)
                        {
                            AddElementsWithIndexEqualTo(currentRangeIndex, elementIndex);
                        }
                    }
                }
            }
            else//удаляем все массивы и создаем новые
            {
                // A change in the number of dimensions rebuilds the array: every old element is
                // deleted and one element is created for each new combination.
                foreach (var elementVariable in arrayElements)
                {
                    _deleteVariableService.DeleteVariable(elementVariable.UniqueId, variablesPage);
                }

                foreach (var indexCombination in newElementIndexCombinations)
                {
                    _addRamVariableService.AddArrayElement(arrayVariable.UniqueId, indexCombination);
                }
            }

            _variableManager.Catalog.NotifyBatchOperationEnded();
            // The array's type is set only after its elements match it.
            arrayVariable.ArrayType = newArrayType;

            variablesPage.UpdateArrayElementsCount(arrayVariableId);
            variablesPage.UpdateVisibleVariables();

            //////Localhelpers//////////
            static int[][] GetElementIndexCombinations(ArrayType arrayType)
            {
                // Each combination holds one index per dimension, in dimension order.
                return arrayType.GetAllIndexCombinations().Select(range => range.ToArray()).ToArray();
            }

            bool IsIncompatibleReference(BaseReferenceToVariableDescriptor reference)
            {
                // Only a direct reference to the whole array is checked against the new array port
                // type; a compatible one still goes on to the element search below.
                if (reference is VariableReferenceFromDocument variableReference)
                {
                    if (arrayVariable.GetReferences().Contains(reference) &&
                        !variableReference.Element.ArePortsCompatible(new ArrayPortDataType(newArrayType)))
                    {
                        return true;
                    }
                }

                var arrayElementWithReference =
                    arrayElements.FirstOrDefault(variable => variable.GetReferences().Contains(reference));

                // A reference held by none of the elements does not block the change.
                if (arrayElementWithReference == null)
                {
                    return false;
                }

                var elementIndexes = arrayElementWithReference.ElementIndexes;
                // An element whose index count differs from the new dimension count is deleted by
                // the rebuild, so a reference to it blocks the change.
                if (elementIndexes.Count != newArrayType.Ranges.Count)
                {
                    return true;
                }

                // Otherwise the reference blocks only when some index lies outside its new range,
                // for example element [4] under a new range 0..3.
                for (var rangeIndex = 0; rangeIndex < newArrayType.Ranges.Count; rangeIndex++)
                {
                    var index = elementIndexes[rangeIndex];
                    if (index < newArrayType.Ranges[rangeIndex].StartIndex ||
                        index > newArrayType.Ranges[rangeIndex].EndIndex)
                    {
                        return true;
                    }
                }

                return false;
            }

            // The dimensions before currentRangeIndex were handled already: a combination counts only
            // where its indexes there lie within the given type's ranges.
            static bool LiesWithin(int[] combination, int currentRangeIndex, ArrayType arrayType)
            {
                // For the first dimension the range is empty, so All is true and every combination
                // qualifies.
                return Enumerable.Range(0, currentRangeIndex).All(k => combination[k] >= arrayType.Ranges[k].StartIndex && combination[k] <= arrayType.Ranges[k].EndIndex);
            }

            void DeleteElementsWithIndexEqualTo(int currentRangeIndex, int elementIndex)
            {
                // An earlier dimension's pass already deleted old combinations lying outside the
                // new ranges in that dimension, so requiring those dimensions to lie within the
                // new ranges keeps any element from being deleted twice.
                var elementIndexCombinationsToDelete = oldElementIndexCombinations
                        .Where(range => range[currentRangeIndex] == elementIndex && LiesWithin(range, currentRangeIndex, newArrayType));
                foreach (var combination in elementIndexCombinationsToDelete)
                {
                    // The element is matched by comparing its whole index sequence with the
                    // combination.
                    _deleteVariableService.DeleteVariable(arrayElements.First(item=> item.ElementIndexes.SequenceEqual(combination)).UniqueId, variablesPage);
                }
            }

            void AddElementsWithIndexEqualTo(int currentRangeIndex, int elementIndex)
            {
                // The earlier dimensions must lie within the old ranges, because combinations with
                // a new index there were added in that dimension's pass. For example, going from
                // 0..1 x 0..1 to 0..2 x 0..2, pass 0 adds [2,0], [2,1] and [2,2], and pass 1 adds
                // only [0,2] and [1,2].
                var elementIndexCombinationsToAdd = newElementIndexCombinations.Where(range => range[currentRangeIndex] == elementIndex && LiesWithin(range, currentRangeIndex, oldArrayType));
                foreach (var combination in elementIndexCombinationsToAdd)
                {
                    _addRamVariableService.AddArrayElement(arrayVariable.UniqueId, combination);
                }
            }
        }
    }
}
