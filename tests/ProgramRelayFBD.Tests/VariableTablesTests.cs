using System;
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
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
            public List<Guid> Rows { get; } = new List<Guid>();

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
            Assert.True(manager.Catalog.TryCreate("Насосы", VariableMetaType.Ram, null, null, out var section));

            var variable = new VariableInfo(VariableType.Boolean) { NameVariable = "Motor" };
            manager.Add(variable);
            rows.Rows.Add(variable.UniqueId);
            manager.Catalog.VariableCreateLink(section, variable.UniqueId);

            var renamed = new List<Guid>();
            using (DomainEvents.RegisterHandler<VariableNameChangedEvent>(ev => renamed.Add(ev.VariableInfoGuid)))
            {
                variable.NameVariable = "Pump";
            }

            var copy = new DuplicateVariableService(manager).DuplicateVariable(variable, "Pump2");
            new DeleteVariableService(manager).DeleteVariable(variable.UniqueId, rows);

            Assert.Equal(new[] { variable.UniqueId }, renamed);
            Assert.Equal(new[] { "Pump2" }, manager.GetVariables().Select(item => item.NameVariable));
            Assert.NotEqual(variable.UniqueId, copy.UniqueId);
            Assert.Equal(VariableType.Boolean, copy.TypeVariable);
            Assert.Empty(rows.Rows);
            Assert.DoesNotContain(variable.UniqueId, section.VariableIds);
        }
    }
}
