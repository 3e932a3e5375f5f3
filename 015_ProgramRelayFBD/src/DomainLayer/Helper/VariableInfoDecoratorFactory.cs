/*
 * Builds the grid-row decorator for a RAM variable in the variables table, choosing the decorator
 * class by the runtime type of the variable info. Every decorator it creates sets the shared
 * drawing document's IsModified flag when it raises Modified. Plain and array variables also
 * forward name changes to the caller's handler and get their name seeded from the info. Array
 * elements are built with their parent array and the reference service only.
 */
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using System;

namespace ProgramRelayFBD.DomainLayer.Helper
{
    internal sealed class VariableInfoDecoratorFactory : IVariableInfoDecoratorFactory
    {
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly IReplaceArrayByVariableService _replaceArrayByVariableService;
        private readonly IReplaceVariableByArrayService _replaceVariableByArrayService;
        private readonly DrawingDocument _document;

        public VariableInfoDecoratorFactory(
            IVariableReferenceService variableReferenceService,
            DrawingDocument document,
            IReplaceArrayByVariableService replaceArrayByVariableService,
            IReplaceVariableByArrayService replaceVariableByArrayService)
        {
            _variableReferenceService = variableReferenceService;
            _document = document;
            _replaceArrayByVariableService = replaceArrayByVariableService;
            _replaceVariableByArrayService = replaceVariableByArrayService;
        }

        public BaseRamVariableInfoDecorator CreateRamVariableDecorator(
            BaseVariableInfo baseVariableInfo,
            NDataGridView dataGridView,
            EventHandler onVariableNameChanged)
        {
            // Type patterns are tested from top to bottom, so an object that matches more than one
            // case takes the first.
            switch (baseVariableInfo)
            {
                case ArrayElementVariableInfo arrayElementVariableInfo:
                    return CreateArrayElementVariableInfoDecorator(arrayElementVariableInfo, dataGridView);

                case ArrayVariableInfo arrayVariableInfo:
                    return CreateArrayVariableDecorator(arrayVariableInfo, dataGridView, onVariableNameChanged);

                case VariableInfo variableInfo:
                    return CreateVariableDecorator(variableInfo, dataGridView, onVariableNameChanged);

                // A null argument matches no type pattern and ends up here too. The parameter name
                // reported is the type name BaseVariableInfo.
                default:
                    throw new ArgumentOutOfRangeException(nameof(BaseVariableInfo));
            }
        }

        private BaseRamVariableInfoDecorator CreateVariableDecorator(
            BaseVariableInfo variableInfo,
            NDataGridView dataGrid,
            EventHandler onVariableNameChanged)
        {
            var variableDecorator = new RamVariableInfoDecorator(
                variableInfo, dataGrid,
                _variableReferenceService, _replaceVariableByArrayService);
            // The handler captures the document, so any later edit through this decorator flags
            // the document as modified.
            variableDecorator.Modified += (_, _) => _document.IsModified = true;
            variableDecorator.NameVariableChanged += onVariableNameChanged;
            // The name is assigned after the handlers are attached. If the setter raises
            // NameVariableChanged, onVariableNameChanged already receives it.
            variableDecorator.NameVariable = variableInfo.NameVariable;
            return variableDecorator;
        }

        private BaseRamVariableInfoDecorator CreateArrayVariableDecorator(
            BaseVariableInfo variableInfo,
            NDataGridView dataGrid,
            EventHandler onVariableNameChanged)
        {
            // Mirrors CreateVariableDecorator, but an array is given the array-to-variable replace
            // service instead of the variable-to-array one.
            var variableDecorator = new RamArrayVariableInfoDecorator(
                variableInfo, dataGrid,
                _variableReferenceService, _replaceArrayByVariableService);
            variableDecorator.Modified += (_, _) => _document.IsModified = true;
            variableDecorator.NameVariableChanged += onVariableNameChanged;
            variableDecorator.NameVariable = variableInfo.NameVariable;
            return variableDecorator;
        }

        private BaseRamVariableInfoDecorator CreateArrayElementVariableInfoDecorator(
            ArrayElementVariableInfo variableInfo,
            NDataGridView dataGrid)
        {
            // An element is tied to its parent array info. It receives no name-change handler and
            // no seeded name.
            var variableDecorator = new RamArrayElementVariableInfoDecorator(
                variableInfo, variableInfo.Parent, dataGrid, _variableReferenceService);
            variableDecorator.Modified += (_, _) => _document.IsModified = true;
            return variableDecorator;
        }
    }
}
