/*
 * Deletes a variable by removing it from the table page, then from the variable manager, and
 * finally unlinking it from the first catalog section that lists it.
 */
using System;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public sealed class DeleteVariableService : IDeleteVariableService
    {
        private readonly IVariableManager _variableManager;

        public DeleteVariableService(IVariableManager variableManager)
        {
            _variableManager = variableManager;
        }

        public void DeleteVariable(Guid variableId, IArrayVariableTable variablesPage)
        {
            // A missing descriptor, or one that is not a BaseVariableInfo, throws before anything
            // is removed.
            if(_variableManager.GetVariableDescriptor(variableId) is not BaseVariableInfo variableInfo)
                throw new InvalidOperationException();

			variablesPage.RemoveVariable(variableId);
            _variableManager.Remove(variableInfo);

            var section = _variableManager.Catalog.GetSections(
                    section => section.VariableIds.Contains(variableId))
                .FirstOrDefault();

            if (section != null)
            {
                _variableManager.Catalog.VariableRemoveLink(section, variableId);
            }
        }

    }
}
