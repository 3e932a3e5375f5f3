/*
 * Copies a variable under a new id and name and, for an array, copies each of its elements bound
 * to the new array. Everything is inserted right after the source's block in the variable list.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using System;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal class DuplicateVariableService : IDuplicateVariableService
    {
        private IVariableManager _variableManager;

        internal DuplicateVariableService(IVariableManager variableManager)
        {
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
        }

        public BaseVariableInfo DuplicateVariable(BaseVariableInfo variableInfo, string name)
        {
            var newVariable = variableInfo.CloneWithNewId();

            newVariable.NameVariable = name;

            ArrayElementVariableInfo[] elementsToCopy = _variableManager.GetVariables(null).
                OfType<ArrayElementVariableInfo>().
                Where(a => a.ParentUniqueId == variableInfo.UniqueId).
                ToArray();

            // Inserting after the last element keeps the source block intact: for array A with
            // elements e1 and e2, the list becomes A, e1, e2, A', e1', e2'.
            var idToInsertNewElement = elementsToCopy.LastOrDefault()?.UniqueId ?? variableInfo.UniqueId;

            _variableManager.AddAfter(newVariable, idToInsertNewElement);

            if (newVariable is ArrayVariableInfo destArray)
            {
                DuplicateArrayElements(destArray, elementsToCopy);
            }

            return newVariable;
        }

        private void DuplicateArrayElements(ArrayVariableInfo destArray, ArrayElementVariableInfo[] elementsToCopy)
        {
            var destArrayId = destArray.UniqueId;

            foreach (var element in elementsToCopy)
            {
                var newElement = element.CloneWithNewId() as ArrayElementVariableInfo;

                // Binding points the copy at the new array instead of the source array.
                newElement.BindToParent(destArray);

                _variableManager.AddAfter(newElement, destArrayId);
                // Each copy goes after the previous one, so the elements keep their source order.
                destArrayId = newElement.UniqueId;
            }
        }
    }
}
