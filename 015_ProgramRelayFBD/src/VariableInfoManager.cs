/*
 * Keeps a document's variables in one ordered list, which is the table's row order, and raises one
 * event for each kind of change: appended, inserted after a variable, replaced, removed or moved.
 * Lookups go by UniqueId and return arrays copied from the list, so a caller can keep them while
 * the list changes. The list is serialized with the manager, but the catalog and every event
 * handler are not, so handlers must be attached again after deserialization and the catalog is
 * rebuilt on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD
{
    /// <summary>
    /// The variables of a document in the order the table shows them, and the catalog of their
    /// sections. Every change is reported by its event.
    /// </summary>
    [Serializable]
    public class VariableInfoManager : IVariableManager, IVariableSource
    {
        /// <summary>
        /// The list's order is the table's order: Add and AddRange append, AddAfter and
        /// ChangePosition place a variable after another one, and ReplaceVariable keeps the index.
        /// </summary>
        private readonly List<BaseVariableInfo> _variables = new List<BaseVariableInfo>();

        [NonSerialized]
        private IVariablesCatalog _catalog;

        [field: NonSerialized]
        public event Action<object, Guid> VariableInfoRemoved;

        [field: NonSerialized]
        public event Action<object, IEnumerable<Guid>> VariablesInfoAdded;

        [field: NonSerialized]
        public event Action<IEnumerable<Guid>, Guid> VariablesInfoInserted;

        [field: NonSerialized]
        public event Action<Guid, Guid> VariableInfoReplaced;

        [field: NonSerialized]
        public event Action<Guid, Guid> VariablePositionChanged;

        /// <summary>
        /// Created lazily, which also rebuilds it after deserialization leaves the field null.
        /// </summary>
        public IVariablesCatalog Catalog => _catalog ??= new VariablesCatalog();

        public IEnumerable<BaseVariableInfo> GetVariables(Func<BaseVariableInfo, bool> filter = null) =>
            filter == null ? _variables.ToArray() : _variables.Where(variable => filter(variable)).ToArray();

        public IVariableDescriptor GetVariableDescriptor(Guid idVariable) =>
            _variables.FirstOrDefault(variable => variable.UniqueId == idVariable);

        public bool ContainsByUniqueId(Guid uniqueId) => _variables.Any(variable => variable.UniqueId == uniqueId);

        /// <summary>
        /// The elements of the array with the given id, in the order of the table.
        /// </summary>
        public IEnumerable<ArrayElementVariableInfo> GetArrayElements(Guid arrayUniqueId) =>
            _variables.OfType<ArrayElementVariableInfo>().Where(element => element.ParentUniqueId == arrayUniqueId).ToArray();

        IEnumerable<IVariableDescriptor> IVariableSource.GetArrayElements(Guid arrayVariableUniqueId) => GetArrayElements(arrayVariableUniqueId);

        /// <summary>
        /// The variable of the compiled program that stands for the variable with the given id.
        /// </summary>
        public BaseVariable GetVariable(Guid variableUniqueId, ProgramCode program) =>
            (GetVariableDescriptor(variableUniqueId) as BaseVariableInfo)?.GetRealVariable(program);

        public bool IsUsed(Guid variableUniqueId) =>
            (GetVariableDescriptor(variableUniqueId) as BaseVariableInfo)?.IsUsedInProject ?? false;

        public void Add(BaseVariableInfo variableInfo) => AddRange(new[] { variableInfo });

        public void AddRange(IEnumerable<BaseVariableInfo> variableInfos)
        {
            // The check runs against the list before anything is appended. Adding [A, B] when A is
            // already held appends only B and reports only B's id; when nothing is new, no event
            // is raised.
            var added = variableInfos.Where(variable => !ContainsByUniqueId(variable.UniqueId)).ToList();
            if (added.Count == 0)
            {
                return;
            }

            _variables.AddRange(added);
            VariablesInfoAdded?.Invoke(this, added.Select(variable => variable.UniqueId).ToList());
        }

        /// <summary>
        /// Places the variable right after the one with insertAfterVariableId; an unknown id adds it
        /// at the end.
        /// </summary>
        public void AddAfter(BaseVariableInfo variableInfo, Guid insertAfterVariableId)
        {
            int index = _variables.FindIndex(variable => variable.UniqueId == insertAfterVariableId);
            if (index < 0)
            {
                // An unknown anchor falls back to Add, which raises VariablesInfoAdded rather than
                // VariablesInfoInserted.
                Add(variableInfo);
                return;
            }

            // Index + 1 puts the variable directly after its anchor: with [A, B] and anchor A, the
            // list becomes [A, new, B].
            _variables.Insert(index + 1, variableInfo);
            VariablesInfoInserted?.Invoke(new[] { variableInfo.UniqueId }, insertAfterVariableId);
        }

        public void ReplaceVariable(BaseVariableInfo oldVariable, BaseVariableInfo newVariable)
        {
            // IndexOf matches by Equals, not by UniqueId. A variable that is not held throws;
            // otherwise the new variable takes the old one's index.
            int index = _variables.IndexOf(oldVariable);
            if (index < 0)
            {
                throw new InvalidOperationException();
            }

            _variables[index] = newVariable;
            VariableInfoReplaced?.Invoke(oldVariable.UniqueId, newVariable.UniqueId);
        }

        public bool Remove(BaseVariableInfo infoVariable)
        {
            // Nothing is reported when the variable was not in the list.
            if (!_variables.Remove(infoVariable))
            {
                return false;
            }

            VariableInfoRemoved?.Invoke(this, infoVariable.UniqueId);
            return true;
        }

        public bool RemoveByUniqueId(Guid variableId)
        {
            var variable = _variables.FirstOrDefault(item => item.UniqueId == variableId);
            return variable != null && Remove(variable);
        }

        /// <summary>
        /// Moves the variable right after the one with insertAfterVariableId; the empty id moves it
        /// to the top.
        /// </summary>
        public void ChangePosition(Guid sourceVariableId, Guid insertAfterVariableId)
        {
            var variable = _variables.FirstOrDefault(item => item.UniqueId == sourceVariableId);
            // A variable moved after itself returns early, because once it was removed its own id
            // could not be found as the anchor and it would jump to the top.
            if (variable == null || sourceVariableId == insertAfterVariableId)
            {
                return;
            }

            // Removal comes before the anchor lookup, so the index refers to the shortened list.
            // With [A, B, C], moving A after C leaves [B, C], C's index is 1, and A goes in at 2,
            // giving [B, C, A]. An anchor that is not found gives -1, so the variable goes to
            // index 0.
            _variables.Remove(variable);
            int index = _variables.FindIndex(item => item.UniqueId == insertAfterVariableId);
            _variables.Insert(index + 1, variable);
            VariablePositionChanged?.Invoke(sourceVariableId, insertAfterVariableId);
        }
    }
}
