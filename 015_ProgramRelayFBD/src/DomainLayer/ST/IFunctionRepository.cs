/*
 * A repository of functions that can be looked up by unique id or by modification label. It also
 * answers usage and nesting queries.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public interface IFunctionRepository
    {
        void Store(Function function);

        bool Contains(Guid id);

        /// <summary>
        /// Checks the id together with a modification label, whereas the single-argument overload
        /// checks the id alone.
        /// </summary>
        bool Contains(Guid id, Guid modificationLabel);

        bool ContainsByModificationLabel(Guid modificationLabel);

        IEnumerable<Function> LoadAll();

        Function LoadByUniqueId(Guid functionUId);

        void Clear();

        void RemoveById(Guid id);

        Function LoadByModificationLabel(Guid modificationLabel);

        IEnumerable<Function> LoadAllUsages(Guid functionUId);
        
        /// <summary>
        /// Returns only the ids of nested functions, not the function objects.
        /// </summary>
        IEnumerable<Guid> LoadNestedFunctionsByUniqueId(Guid functionUId);
    }
}
