/*
 * Reorders the rows of a RAM variable table in place by one column. It splits the list into
 * regular variables, arrays, array elements and a root row with an empty name, clears the list,
 * and refills it from a sorted copy. Each column has its own local sort function. All of them
 * share one step that inserts each array's elements, in index order, directly after that array.
 * When a root row exists, it is added back after the sorted rows, so it stays at the bottom in
 * both directions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Details.VariableTable
{
    /// <summary>
    /// Вспомогательный класс для сортировки переменных RAM таблицы
    /// </summary>
    internal sealed class SortRamVariablesTableService
    {
        /// <summary>
        /// The list is rebuilt in place, so the caller's list object is the one that ends up
        /// sorted; an empty list returns at once.
        /// </summary>
        public void SortByColumn(SourceList<BaseRamVariableInfoDecorator> sourceVariables,
							string columnName, ListSortDirection sortDirection)
        {
            if (sourceVariables.Count == 0)
                return;
            
             // Regular rows exclude arrays, array elements and the empty-named root; all three
             // lists are built with ToList before the Clear below empties the source.
             var regularVariables = sourceVariables.Where(decorator => 
                            decorator.InfoVariable is not IArrayVariableInfo
                            && decorator.InfoVariable is not IArrayElementVariableInfo
                            && !string.IsNullOrEmpty(decorator.InfoVariable.NameVariable))
                            .ToList();
            // Arrays and elements are picked by decorator type, while regular rows are filtered by
            // the interface of InfoVariable.
            var arrayVariables = sourceVariables.OfType<RamArrayVariableInfoDecorator>()
                                                .Where(decorator => !string.IsNullOrEmpty(decorator.InfoVariable.NameVariable))
                                                .ToList();
            var arrayElements = sourceVariables.OfType<RamArrayElementVariableInfoDecorator>()
                                                .Where(decorator => !string.IsNullOrEmpty(decorator.InfoVariable.NameVariable))
                                                .ToList();
            // Only the first row with an empty name is kept; it is held aside so it can be
            // appended after the sorted rows.
            var rootItem = sourceVariables.FirstOrDefault(decorator => string.IsNullOrEmpty(decorator.InfoVariable.NameVariable));
            
            void SortByVariableName()
            {
                // The sort runs on the combined sequence, so arrays are mixed with regular
                // variables by name rather than kept as a block.
                var sortList = sortDirection == ListSortDirection.Ascending
                    ? regularVariables.Union(arrayVariables)
                        .OrderBy(variable => variable.InfoVariable.NameVariable).ToList()
                    : regularVariables.Union(arrayVariables)
                        .OrderByDescending(variable => variable.InfoVariable.NameVariable)
                        .ToList();
                AddArrayElements(sortList);
                sourceVariables.AddRange(sortList, doSignalListChanged: false);
            }

            void SortByVariableType()
            {
                // Arrays are ordered by their element type and stay a separate block: ascending
                // puts regular variables first, while descending puts arrays first, so the
                // direction also flips which group leads.
                var sortList = sortDirection == ListSortDirection.Ascending
                    ? regularVariables.OrderBy(variable => variable.InfoVariable.TypeVariable)
                        .Union(arrayVariables.OrderBy(array => array.ArrayType.ElementType))
                        .ToList()
                    : arrayVariables.OrderByDescending(array => array.ArrayType.ElementType)
                        .Union(regularVariables.OrderByDescending(variable => variable.InfoVariable.TypeVariable))
                        .ToList();
                AddArrayElements(sortList);
                sourceVariables.AddRange(sortList, doSignalListChanged: false);
            }

            void SortByRetain()
            {
                // OrderBy on a bool puts false before true, so ascending lists non-retained
                // variables first; OrderBy is stable, so equal values keep regular-then-array
                // order.
                var sortList = sortDirection == ListSortDirection.Ascending
                    ? regularVariables.Union(arrayVariables)
                        .OrderBy(variable => variable.InfoVariable.IsRetain).ToList()
                    : regularVariables.Union(arrayVariables)
                        .OrderByDescending(variable => variable.InfoVariable.IsRetain)
                        .ToList();
                AddArrayElements(sortList);
                sourceVariables.AddRange(sortList, doSignalListChanged: false);
            }

            void SortByDefaultValue()
            {
                // Only regular variables are ordered by value; arrays always follow them unsorted.
                // A default value that does not parse as a double, such as "abc", is ordered as 0.
                var sortList = sortDirection == ListSortDirection.Ascending
                    ? regularVariables.OrderBy(variable => double.TryParse(variable.DefaultValue.ToString() ?? "0", out var value) ? value : 0)
                        .Union(arrayVariables)
                        .ToList()
                    : regularVariables
                        .OrderByDescending(variable => double.TryParse(variable.DefaultValue.ToString() ?? "0", out var value) ? value : 0)
                        .Union(arrayVariables)
                        .ToList();
                AddArrayElements(sortList);
                sourceVariables.AddRange(sortList, doSignalListChanged: false);
            }

            void SortByUsingInProject()
            {
                // Same bool ordering as retain: rows with IsUsedInProject false come first when
                // ascending.
                var sortList = sortDirection == ListSortDirection.Ascending
                    ? regularVariables.Union(arrayVariables)
                        .OrderBy(variable => variable.InfoVariable.IsUsedInProject).ToList()
                    : regularVariables.Union(arrayVariables)
                        .OrderByDescending(variable => variable.InfoVariable.IsUsedInProject)
                        .ToList();
                AddArrayElements(sortList);
                sourceVariables.AddRange(sortList, doSignalListChanged: false);
            }

            void SortByComment()
            {
                // The default string comparer orders null comments before any text when ascending.
                var sortList = sortDirection == ListSortDirection.Ascending
                    ? regularVariables.Union(arrayVariables)
                        .OrderBy(variable => variable.InfoVariable.Comment).ToList()
                    : regularVariables.Union(arrayVariables)
                        .OrderByDescending(variable => variable.InfoVariable.Comment)
                        .ToList();
                AddArrayElements(sortList);
                sourceVariables.AddRange(sortList, doSignalListChanged: false);
            }
            
            // Elements are matched to their array by UniqueId, sorted by ElementIndex and inserted
            // just after that array; for [X, Arr, Y] where Arr has elements with indices 1 and 0,
            // the result is [X, Arr, Arr[0], Arr[1], Y].
            void AddArrayElements(List<BaseRamVariableInfoDecorator> sortedVariables)
            {
                foreach (var arrayVariable in arrayVariables)
                {
                    var arrayItems = arrayElements
                        .Where(decorator => decorator.ArrayVariable.UniqueId == arrayVariable.InfoVariable.UniqueId)
                        .OrderBy(decorator => (decorator.InfoVariable as ArrayElementVariableInfo)!.ElementIndex);
                    // IndexOf is looked up again for each array because earlier insertions shift
                    // the positions of later rows.
                    sortedVariables.InsertRange(sortedVariables.IndexOf(arrayVariable) + 1, arrayItems);
                }
            }

            // Clear is safe here only because the local lists were already materialized; the
            // selected sort then refills the list.
            sourceVariables.Clear();
            
            // string.Equals compares ordinally, so column names must match exactly, including
            // case.
            if (string.Equals(columnName, "NameVariable"))
            {
                SortByVariableName();
            }
            else if (string.Equals(columnName, "TypeVariable"))
            {
                SortByVariableType();
            }
            else if (string.Equals(columnName, "IsRetain"))
            {
                SortByRetain();
            }
            else if (string.Equals(columnName, "DefaultValue"))
            {
                SortByDefaultValue();
            }
            else if (string.Equals(columnName, "IsUsedAsString"))
            {
                SortByUsingInProject();
            }
            else if (string.Equals(columnName, "Comment"))
            {
                SortByComment();
            }

            if (rootItem != null)
            {
                sourceVariables.Add(rootItem);
            }
        }
    }
}
