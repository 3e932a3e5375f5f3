/*
 * Finds variables whose names clash within the same owner, and adds the array elements of any
 * clashing array. A single shared instance is reached through Instance. Example: owner A holds two
 * variables named "X" and one named "Y", so both "X" entries are returned. If one of them is an
 * array, its elements are returned too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.Behaviors
{
    internal sealed class NameVariableUniquenessService : INameVariableUniquenessService
    {
        private NameVariableUniquenessService()
        {
        }

        public static INameVariableUniquenessService Instance { get; } = new NameVariableUniquenessService();

        public IEnumerable<BaseVariableInfo> Check(IEnumerable<BaseVariableInfo> variableInfos)
        {
            // Copied to an array once, because the input is read again for each duplicate array
            // below.
            var array = variableInfos.ToArray();
            var duplicates = new List<BaseVariableInfo>();
            // Groups by owner, then by name inside each owner. Every member of a group larger than
            // one is kept, not just the extras.
            duplicates.AddRange(
                (from @group in array.GroupBy(item => item.OwnerUniqueId, item => item)
                    from item in @group.GroupBy(item => item.NameVariable, item => item)
                    where item.Count() > 1
                    select item).SelectMany(item => item));
            var duplicateArrayElements = new List<BaseVariableInfo>();
            // Elements are found by matching their ParentUniqueId to the array's UniqueId.
            foreach (var arrayVariable in duplicates.Where(item => item is IArrayVariableInfo))
            {
                var enumerable = from item in array
                    where item is IArrayElementVariableInfo info &&
                          info.ParentUniqueId == arrayVariable.UniqueId
                    select item;
                duplicateArrayElements.AddRange(enumerable);
            }

            // Union drops any entry that was gathered twice.
            return duplicates.Union(duplicateArrayElements);
        }
    }
}
