/*
 * Turns a single variable into an array of primitives with the default array type, keeping its
 * name, comment, retain flag, owner and table row. References that cannot accept the array type
 * are offered to the user for removal, and the change is abandoned if any remain. Inside a catalog
 * batch it then swaps the array in for the variable in the manager and catalog section, moves
 * copyable references and creates one element variable per index. It then updates the table and
 * raises VariableReplacedEvent. The local functions share the captured variable and the new array.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal sealed class ReplaceVariableByArrayService : IReplaceVariableByArrayService
    {
        private readonly IVariableManager _variableManager;
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly IAddArrayElementService _addArrayElementService;
        private readonly IUpdateCatalogSectionService _updateCatalogSectionService;

        public ReplaceVariableByArrayService(
            IVariableManager variableManager, 
            IVariableReferenceService variableReferenceService, 
            IAddArrayElementService addRamVariableService,
            IUpdateCatalogSectionService updateCatalogSectionService)
        {
            // Every dependency is required, so a null argument fails at construction.
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _variableReferenceService = variableReferenceService ?? throw new ArgumentNullException(nameof(variableReferenceService));
            _addArrayElementService = addRamVariableService ?? throw new ArgumentNullException(nameof(addRamVariableService));
            _updateCatalogSectionService = updateCatalogSectionService ?? throw new ArgumentNullException(nameof(updateCatalogSectionService));
        }

        public void ChangeTypeToArray(Guid variableId, IArrayVariableTable variablesPage)
        {
            // Fails with InvalidOperationException when the id is unknown or its descriptor is not
            // a BaseVariableInfo.
            var variable = _variableManager.GetVariableDescriptor(variableId) as BaseVariableInfo ??
                throw new InvalidOperationException();
            // Only type compatibility is checked here; a single variable has no element references
            // to worry about.
            if (variable.GetReferences().Any(ShouldRemoveReference))
            {
                _variableReferenceService.Edit(variable, 
                    Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, 
                    variablesPage as IWin32Window, ShouldRemoveReference);
                if (variable.GetReferences().Any(ShouldRemoveReference))
                {
                    return;
                }
            }
            _variableManager.Catalog.NotifyBatchOperationStarted();
            // The row is read before the swap so that the array takes the variable's row.
            int rowIndex = variablesPage.GetVariableRowIndex(variable.UniqueId);
            ArrayVariableInfo arrayVariableInfo = CreateArrayVariable();
            ReplaceVariableByArray();
            ReplaceReferences();
            CreateArrayElements();
            // Unlike InsertVariableAtRow, the table is given only the array's id and the row.
            variablesPage.AddArrayVariable(arrayVariableInfo.UniqueId, rowIndex);
            variablesPage.RemoveVariable(variable.UniqueId);
            variablesPage.UpdateVisibleVariables();
            _variableManager.Catalog.NotifyBatchOperationEnded();
            DomainEvents.Raise(new VariableReplacedEvent(variable, arrayVariableInfo));

            ArrayVariableInfo CreateArrayVariable()
            {
                // The array starts from ArrayType.AsDefault(), and that type's length decides how
                // many elements CreateArrayElements adds.
                return new ArrayVariableInfo(ArrayType.AsDefault(), VariableType.ArrayOfPrimitive)
                {
                    Comment = variable.Comment,
                    NameVariable = variable.NameVariable,
                    IsRetain = variable.IsRetain,
                    OwnerUniqueId = variable.OwnerUniqueId,
                };
            }

            void ReplaceVariableByArray()
            {
                _variableManager.ReplaceVariable(variable, arrayVariableInfo);
                _updateCatalogSectionService.UpdateCatalogSection(arrayVariableInfo.UniqueId, variable.UniqueId);
            }

            void ReplaceReferences()
            {
                // Iterates over a copy because references are removed inside the loop. References
                // without ICopyVariableReferenceTo are dropped, not moved.
                foreach (BaseReferenceToVariableDescriptor reference in variable.GetReferences().ToList())
                {
                    if (reference is ICopyVariableReferenceTo copyReference)
                    {
                        copyReference.CopyTo(arrayVariableInfo);
                    }
                    variable.RemoveVariableReference(reference);
                }
            }

            void CreateArrayElements()
            {
                // Each element gets a one-dimensional index and is addressed by the array's
                // UniqueId. For example, a length of 3 adds elements for [0], [1] and [2].
                int elementCount = arrayVariableInfo.ArrayType.GetLength();
                for (int index = 0; index < elementCount; ++index)
                {
                    _addArrayElementService.AddArrayElement(arrayVariableInfo.UniqueId, new[] { index });
                }
            }

            bool ShouldRemoveReference(BaseReferenceToVariableDescriptor reference)
            {
                // A reference is marked for removal when it cannot accept
                // VariableType.ArrayOfPrimitive.
                return !reference.CanChangeVariableType(VariableType.ArrayOfPrimitive);
            }
        }
    }
}
