/*
 * Tests of the variable table's services, run on in-memory managers and a stub row list with no
 * window. The rename and retype tests attach DomainEvents handlers only for the span of a using
 * block, so the assertions see just the events raised inside it. The array tests build an array
 * and its elements with AddArray, reshape it through ChangeRange or an ArrayTypeChangedEvent, and
 * compare the sorted index strings of its elements. The last two tests check SourceList filtering
 * and the sorting of the RAM table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using ProgramRelayFBD.InfrastructureLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using Jalmenex.ProgrammableRelay.Events;
using Xunit;

namespace ProgramRelayFBD.Tests
{
    public class VariableTablesTests
    {
        /// <summary>
        /// The rows of a table page, as the page keeps them while the table's services work.
        /// </summary>
        private sealed class TableRows : IArrayVariableTable
        {
            /// <summary>
            /// Holds variable ids in row order, so the table's services can insert, find and remove
            /// rows by id just as positions in a list.
            /// </summary>
            public List<Guid> Rows { get; } = new List<Guid>();

            /// <summary>
            /// The count, type and visibility updates do nothing, because these tests assert only
            /// on which ids remain and in what order.
            /// </summary>
            public void UpdateArrayElementsCount(Guid arrayVariableId) { }

            public void UpdateArrayVariableElementsType(Guid arrayVariableId) { }

            public void InsertVariableAtRow(BaseVariableInfo newVariableInfo, int rowIndex) => Rows.Insert(rowIndex, newVariableInfo.UniqueId);

            public int GetVariableRowIndex(Guid variableInfoId) => Rows.IndexOf(variableInfoId);

            public void RemoveVariable(Guid variableInfoId) => Rows.Remove(variableInfoId);

            public void AddArrayVariable(Guid arrayVariableId, int rowIndex) => Rows.Insert(rowIndex, arrayVariableId);

            public void UpdateVisibleVariables() { }
        }

        [Fact]
        public void VariableTable_AddsRenamesDuplicatesAndDeletesAVariableOfItsSection()
        {
            var manager = new VariableInfoManager();
            var rows = new TableRows();
            // TryCreate gives the section through its out argument; the assert stops the test
            // before a link to a section that was never made.
            Assert.True(manager.Catalog.TryCreate("Насосы", VariableMetaType.Ram, null, null, out var section));

            var variable = new VariableInfo(VariableType.Boolean) { NameVariable = "Motor" };
            manager.Add(variable);
            // The row is added by hand because the manager never sees this stub; the delete below
            // must take it out through RemoveVariable.
            rows.Rows.Add(variable.UniqueId);
            manager.Catalog.VariableCreateLink(section, variable.UniqueId);

            var renamed = new List<Guid>();
            // The registration is disposed at the end of the block, so renamed can hold only the
            // rename made inside it.
            using (DomainEvents.RegisterHandler<VariableNameChangedEvent>(ev => renamed.Add(ev.VariableInfoGuid)))
            {
                variable.NameVariable = "Pump";
            }

            // The copy is made before the original is deleted, so the manager is left listing only
            // Pump2, under a new id and with the same type.
            var copy = new DuplicateVariableService(manager).DuplicateVariable(variable, "Pump2");
            new DeleteVariableService(manager).DeleteVariable(variable.UniqueId, rows);

            Assert.Equal(new[] { variable.UniqueId }, renamed);
            Assert.Equal(new[] { "Pump2" }, manager.GetVariables().Select(item => item.NameVariable));
            Assert.NotEqual(variable.UniqueId, copy.UniqueId);
            Assert.Equal(VariableType.Boolean, copy.TypeVariable);
            Assert.Empty(rows.Rows);
            // Deleting also unlinks the variable from the catalog section it was linked to.
            Assert.DoesNotContain(variable.UniqueId, section.VariableIds);
        }

        [Fact]
        public void MappingParameter_OfAVariableTurnedBooleanTakesTheBoundsOfBoolean()
        {
            var parameters = new InfrastructureLayer.Adapters.ContainersVer2.MappingParameterRepository(new InfrastructureLayer.Adapters.ProjectSettingsModelRepository());
            var variable = new VariableInfo(VariableType.UInt32) { NameVariable = "Level" };
            // The stored parameter has UInt32 bounds 10..100; the type change below must replace
            // them with false..true.
            parameters.Store(variable.UniqueId, new DomainLayer.ContainersVer2.Model.MappingParameter("Level", VariableType.UInt32, 10u, 100u));
            var handler = new ApplicationLayer.ContainersVer2.VariableTable.MappingParameters.VariableEventsHandler(
                new InfrastructureLayer.Adapters.VariableTable.NetworkVariableExtensionPanelPresenter(new ApplicationLayer.Services.ValidateTextByCodePageService(1251)), parameters, null);

            // Only the type change is routed to the handler, which rewrites the stored parameter.
            using (DomainEvents.RegisterHandler<VariableTypeChangedEvent>(handler.Handle))
            {
                variable.TypeVariable = VariableType.Boolean;
            }

            var parameter = parameters.LoadByVariableUniqueId(variable.UniqueId);
            Assert.Equal(VariableType.Boolean, parameter.DataType);
            Assert.Equal(new object[] { false, true }, new[] { parameter.MinValue, parameter.MaxValue });
        }

        /// <summary>
        /// Registers the array on the document, then adds one element for each index combination;
        /// two ranges 0..1 give the four elements 0,0, 0,1, 1,0 and 1,1.
        /// </summary>
        private static ArrayVariableInfo AddArray(DrawingDocument document, string name, params ArrayRange[] ranges)
        {
            var array = new ArrayVariableInfo(new ArrayType(VariableType.UInt, ranges)) { NameVariable = name, OwnerUniqueId = document.UniqueId };
            document.ManagerInfoVariables.Add(array);
            var addElement = new AddArrayElementService(document, new UpdateCatalogSectionService(document.ManagerInfoVariables));
            foreach (var indexes in array.ArrayType.GetAllIndexCombinations())
            {
                addElement.AddArrayElement(array.UniqueId, indexes);
            }
            return array;
        }

        /// <summary>
        /// Builds the range service on the document's manager and passes it the ranges as text for
        /// ArrayRangeParser; a fresh TableRows is enough because the tests look at the manager, not
        /// at the rows.
        /// </summary>
        private static void ChangeRange(DrawingDocument document, ArrayVariableInfo array, string ranges)
        {
            var manager = document.ManagerInfoVariables;
            new ChangeArrayRangeService(manager, ShowVariableReferencesService.Instance,
                    new AddArrayElementService(document, new UpdateCatalogSectionService(manager)), new DeleteVariableService(manager), new ArrayRangeParser())
                .ChangeRange(array.UniqueId, ranges, new TableRows());
        }

        /// <summary>
        /// Joins each element's indexes with commas and sorts them, so the assertions do not depend
        /// on the order the manager keeps.
        /// </summary>
        private static string[] ElementIndexes(DrawingDocument document, ArrayVariableInfo array)
        {
            return document.ManagerInfoVariables.GetVariables().OfType<ArrayElementVariableInfo>()
                .Where(element => element.ParentUniqueId == array.UniqueId)
                .Select(element => string.Join(",", element.ElementIndexes)).OrderBy(item => item).ToArray();
        }

        [Fact]
        public void ArrayTable_WidenedInBothRangesHoldsEachElementOnce()
        {
            var document = new DrawingDocument(new DeviceDescription());
            var array = AddArray(document, "Table", new ArrayRange(0, 1), new ArrayRange(0, 1));

            // From 2×2 to 3×3, nine elements must remain, and the four that already existed must
            // not be added a second time.
            ChangeRange(document, array, "[0..2, 0..2]");

            Assert.Equal(new[] { "0,0", "0,1", "0,2", "1,0", "1,1", "1,2", "2,0", "2,1", "2,2" }, ElementIndexes(document, array));
        }

        [Fact]
        public void ArrayTable_NarrowedInBothRangesKeepsTheElementsInside()
        {
            var document = new DrawingDocument(new DeviceDescription());
            var array = AddArray(document, "Table", new ArrayRange(0, 2), new ArrayRange(0, 2));

            // From 3×3 to 2×2, the five elements outside 0..1 are removed and the four inside are
            // kept.
            ChangeRange(document, array, "[0..1, 0..1]");

            Assert.Equal(new[] { "0,0", "0,1", "1,0", "1,1" }, ElementIndexes(document, array));
        }

        [Fact]
        public void ArrayType_WidenedGetsItsNewElementsThoughAnotherArrayHoldsTheirIndexes()
        {
            var document = new DrawingDocument(new DeviceDescription());
            // Other already holds elements at 0..3. Widening Table to 0..3 must still give Table
            // its own elements 2 and 3, and Other must keep its four.
            var other = AddArray(document, "Other", new ArrayRange(0, 3));
            var array = AddArray(document, "Table", new ArrayRange(0, 1));
            var handler = new ArrayTypeChangedHandler(document, document.ManagerInfoVariables, null, ShowVariableReferencesService.Instance);

            using (DomainEvents.RegisterHandler<ArrayTypeChangedEvent>(handler.Handle))
            {
                array.ArrayType = new ArrayType(VariableType.UInt, new[] { new ArrayRange(0, 3) });
            }

            Assert.Equal(new[] { "0", "1", "2", "3" }, ElementIndexes(document, array));
            Assert.Equal(new[] { "0", "1", "2", "3" }, ElementIndexes(document, other));
        }

        [Fact]
        public void FilteredTable_RowDeletedStaysDeletedWhenTheFilterIsCleared()
        {
            // With Motor filtered out, index 0 of the view is Pump. Removing it deletes Pump from
            // the source, so clearing the filter shows Motor and Valve.
            var rows = new SourceList<string>(new[] { "Motor", "Pump", "Valve" });
            rows.Filter(name => name != "Motor");

            rows.RemoveAt(0);
            rows.Filter(null);

            Assert.Equal(new[] { "Motor", "Valve" }, rows);
        }

        [Fact]
        public void RamTable_SortedByDefaultValueKeepsItsBooleanVariables()
        {
            var rows = new SourceList<BaseRamVariableInfoDecorator>(new[]
            {
                new VariableInfo(VariableType.UInt32) { NameVariable = "Count" },
                new VariableInfo(VariableType.Boolean) { NameVariable = "Pump" },
            }.Select(variable => new RamVariableInfoDecorator(variable, null, null, null)));

            // Sorting by DefaultValue compares a uint with a bool; both rows must survive, in the
            // order Count then Pump.
            new InfrastructureLayer.Details.VariableTable.SortRamVariablesTableService()
                .SortByColumn(rows, "DefaultValue", System.ComponentModel.ListSortDirection.Ascending);

            Assert.Equal(new[] { "Count", "Pump" }, rows.Select(row => row.InfoVariable.NameVariable));
        }
    }
}
