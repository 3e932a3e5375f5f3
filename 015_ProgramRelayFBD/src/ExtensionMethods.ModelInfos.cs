/*
 * Flattens a tree of model infos depth first, yielding each item right before all of its
 * descendants.
 */
using System.Collections.Generic;

namespace ProgramRelayFBD
{
    internal static partial class ExtensionMethods
    {
        internal static IEnumerable<Jalmenex.ExternalInterfaces.IModelInfo> GetAllModelInfos(this IEnumerable<Jalmenex.ExternalInterfaces.IModelInfo> collection)
        {
            foreach (var item in collection)
            {
                yield return item;

                // Each level adds a nested iterator, and the children are read lazily as the
                // caller enumerates.
                foreach (var child in GetAllModelInfos(item.GetModelChildren()))
                {
                    yield return child;
                }
            }
        }
    }
}
