/*
 * Merges service variables that share a VariableDescriptor into one: the first variable in each
 * group is kept, and each later one has its copyable references moved to the kept variable before
 * it is removed from the manager.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <summary>
    /// Процесс удаления дубликатов Системных переменных.
    /// </summary>
    internal sealed class RemoveSameServiceVariables
    {
        /// <summary>
        /// Удалить дубликаты из таблицы переменных.
        /// </summary>
        /// <param name="variableManager">Сервис управления переменными.</param>
        public void RemoveFromVariableTable(IVariableManager variableManager)
        {
            foreach (var (oldVar, duplicates) in FindSameServiceVariables(variableManager.GetVariables()))
            {
                foreach (var duplicate in duplicates)
                {
                    // Only references implementing ICopyVariableReferenceTo are copied to the kept
                    // variable; other references of the duplicate are not copied.
                    foreach (ICopyVariableReferenceTo reference in duplicate.GetReferences().OfType<ICopyVariableReferenceTo>())
                    {
                        reference.CopyTo(oldVar);
                    }

                    variableManager.Remove(duplicate);
                }
            }
        }

        private static IEnumerable<(BaseVariableInfo variableForLeave, IEnumerable<BaseVariableInfo> duplicates)> FindSameServiceVariables(IEnumerable<BaseVariableInfo> variableInfos)
        {
            var serviceVariables = variableInfos.OfType<ServiceVariableInfo>();

            // A descriptor that occurs only once gives a group whose Skip(1) is empty, so that
            // variable is left untouched.
            foreach (var sameVariableIds in serviceVariables.GroupBy(item => item.VariableDescriptor))
            {
                yield return (sameVariableIds.ElementAt(0), sameVariableIds.Skip(1));
            }
        }
    }
}
