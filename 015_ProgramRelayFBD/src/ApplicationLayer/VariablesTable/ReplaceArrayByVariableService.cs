/*
 * Turns an array variable into a single variable of a chosen type, keeping its name, comment,
 * retain flag, owner and table row. It first collects the array's element variables. If any
 * reference would not survive the change, the user can remove those references in the editor, and
 * the change is abandoned if any remain. The replacement then runs inside a catalog batch: create
 * the variable, swap it into the manager and catalog section, move copyable references, delete the
 * elements, update the table and raise VariableReplacedEvent. The local functions share the
 * captured array, its elements and the new variable.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal sealed class ReplaceArrayByVariableService : IReplaceArrayByVariableService
    {
        private readonly IVariableManager _variableManager;
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly IDeleteVariableService _deleteVariableService;
        private readonly IUpdateCatalogSectionService _updateCatalogSectionService;

        public ReplaceArrayByVariableService(
            IVariableManager variableManager, 
            IVariableReferenceService variableReferenceService,
            IDeleteVariableService deleteVariableService,
            IUpdateCatalogSectionService updateCatalogSectionService)
        {
            // Every dependency is required, so a null argument fails at construction rather than
            // at first use.
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _variableReferenceService = variableReferenceService ?? throw new ArgumentNullException(nameof(variableReferenceService));
            _deleteVariableService = deleteVariableService ?? throw new ArgumentNullException(nameof(deleteVariableService));
            _updateCatalogSectionService = updateCatalogSectionService ?? throw new ArgumentNullException(nameof(updateCatalogSectionService));
        }

        public void ChangeType(Guid arrayVariableId, VariableType newVariableType, IArrayVariableTable variablesPage)
        {
            // An unknown id and a variable that is not an array both end in
            // InvalidOperationException.
            var arrayVariable = _variableManager.GetVariableDescriptor(arrayVariableId) as ArrayVariableInfo ??
                throw new InvalidOperationException();
            // Elements are matched by ParentUniqueId and copied into an array. This fixes the set
            // that IsInvalidReference and DeleteArrayElements use before anything is deleted.
            ArrayElementVariableInfo[] arrayElements = _variableManager.GetVariables()
                .OfType<ArrayElementVariableInfo>()
                .Where(elementVariable => elementVariable.ParentUniqueId == arrayVariable.UniqueId)
                .ToArray();
            // References on the array and on its elements are checked together. The editor is
            // shown filtered to the invalid ones, and if the user leaves any, the method returns
            // with nothing changed.
            if (arrayVariable.GetReferences().Union(arrayVariable.GetElementsReferences()).Any(IsInvalidReference))
            {

                _variableReferenceService.Edit(arrayVariable, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, variablesPage as IWin32Window, IsInvalidReference);
                if (arrayVariable.GetReferences().Union(arrayVariable.GetElementsReferences()).Any(IsInvalidReference))
                {
                    return;
                }
            }
            _variableManager.Catalog.NotifyBatchOperationStarted();
            // The row is read before the swap so that the new variable lands where the array was.
            int rowIndex = variablesPage.GetVariableRowIndex(arrayVariableId);
            BaseVariableInfo newVariableInfo = CreateVariable();
            ReplaceArray();
            ReplaceReferences();
            DeleteArrayElements();
            // The new variable is inserted at the saved row, and then the array's row is removed
            // by its id.
            variablesPage.InsertVariableAtRow(newVariableInfo, rowIndex);
            variablesPage.RemoveVariable(arrayVariable.UniqueId);
            variablesPage.UpdateVisibleVariables();
            _variableManager.Catalog.NotifyBatchOperationEnded();
            DomainEvents.Raise(new VariableReplacedEvent(arrayVariable, newVariableInfo));

            // Copies only the comment, name, retain flag and owner from the array.
            BaseVariableInfo CreateVariable()
            {
                return new VariableInfo(newVariableType)
                {
                    Comment = arrayVariable.Comment,
                    NameVariable = arrayVariable.NameVariable,
                    IsRetain = arrayVariable.IsRetain,
                    OwnerUniqueId = arrayVariable.OwnerUniqueId,
                };
            }

            void ReplaceArray()
            {
                _variableManager.ReplaceVariable(arrayVariable, newVariableInfo);
                _updateCatalogSectionService.UpdateCatalogSection(newVariableInfo.UniqueId, arrayVariable.UniqueId);
            }

            void ReplaceReferences()
            {
                // Iterates over a copy because each reference is removed from the array inside the
                // loop. References that do not implement ICopyVariableReferenceTo are dropped
                // instead of moved.
                foreach (BaseReferenceToVariableDescriptor reference in arrayVariable.GetReferences().ToList())
                {
                    if (reference is ICopyVariableReferenceTo copyReference)
                    {
                        copyReference.CopyTo(newVariableInfo);
                    }
                    arrayVariable.RemoveVariableReference(reference);
                }
            }

            void DeleteArrayElements()
            {
                foreach (ArrayElementVariableInfo elementVariable in arrayElements)
                {
                    _deleteVariableService.DeleteVariable(elementVariable.UniqueId, variablesPage);
                }
            }

            // Any reference held by an element is invalid whatever its type, because the elements
            // are about to be deleted. Other references are invalid only if they cannot take
            // newVariableType. For example, a link to element [2] always counts, while a link to
            // the whole array counts only when it rejects the new type.
            bool IsInvalidReference(BaseReferenceToVariableDescriptor reference)
            {
                if (arrayElements.Any(element => element.GetReferences().Contains(reference)))
                {
                    return true;
                }

                return !reference.CanChangeVariableType(newVariableType);
            }
        }
    }
}
