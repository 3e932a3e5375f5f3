/*
 * Changes the element type of an array variable and of all its element variables, keeping the
 * index ranges unchanged. Some references to the array or to any of its elements may be unable to
 * accept the new type. When that happens, the reference service is first asked to edit those
 * references, with the page as owner window. The change goes ahead only if no such reference is
 * left afterwards, and the page is told to refresh only after the descriptors are updated.
 */
using System;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <summary>
    /// Сервис для изменения типа элементов массива
    /// </summary>
    internal sealed class ChangeArrayElementTypeService
    {
        private readonly IVariableManager _variableManager;
        private readonly IVariableReferenceService _variableReferenceService;

        public ChangeArrayElementTypeService(IVariableManager variableManager, IVariableReferenceService variableReferenceService)
        {
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _variableReferenceService =
                variableReferenceService ?? throw new ArgumentNullException(nameof(variableReferenceService));
        }

        /// <summary>
        /// Изменяет тип элементов массива
        /// </summary>
        /// <param name="arrayVariableId"></param>
        /// <param name="newElementType"></param>
        /// <param name="variablesPage"></param>
        public void ChangeElementType(Guid arrayVariableId, VariableType newElementType, IArrayVariableTable variablesPage)
        {
            // Throws if the id is unknown or does not belong to an array variable.
            var arrayVariable = (_variableManager.GetVariableDescriptor(arrayVariableId) as ArrayVariableInfo) ?? throw new InvalidOperationException();
            var oldArrayType = arrayVariable.ArrayType;
            // The ranges are copied into a new list, so the new type shares no list with the old
            // one.
            var newArrayType = new ArrayType(newElementType, oldArrayType.Ranges.ToList());

            //если тип элементов массива не изменен, то выходим
            if (newArrayType.Equals(oldArrayType))
            {
                return;
            }

            //если массив имеет ссылки, тип которых нельзяизменить, то запрашиваем подтвержения
            if (arrayVariable.GetReferences().Union(arrayVariable.GetElementsReferences()).Any(reference => !reference.CanChangeVariableType(newElementType)))
            {
                // Only references that fail the type check are offered for removal; the cast gives
                // null when the page is not a window.
                _variableReferenceService.Edit(arrayVariable, Jalmenex.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, variablesPage as System.Windows.Forms.IWin32Window,
                    reference => !reference.CanChangeVariableType(newElementType));

                //если после удаления ссылки, тип которых нельзяизменить, все равно есть, то выходим
                if (arrayVariable.GetReferences().Union(arrayVariable.GetElementsReferences()).Any(reference => !reference.CanChangeVariableType(newElementType)))
                {
                    return;
                }

            }

            arrayVariable.ArrayType = newArrayType;
            // Element variables are found by scanning all variables for those whose parent id is
            // this array.
            var elements = _variableManager.GetVariables().OfType<ArrayElementVariableInfo>().Where(elementVariable => elementVariable.ParentUniqueId == arrayVariable.UniqueId).ToArray();
            foreach (var element in elements)
            {
                element.TypeVariable = newElementType;
            }
            // The page refreshes from the descriptors, which already hold the new type.
            variablesPage.UpdateArrayVariableElementsType(arrayVariableId);
        }
    }
}
