/*
 * A repository of function blocks that can be looked up by unique id, template name or
 * modification label. It also answers usage and nesting queries.
 */
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public interface IFunctionBlockRepository
    {
        void Store(FunctionBlock functionBlock);

        FunctionBlock LoadByUniqueId(Guid functionBlockUId);
        
        FunctionBlock LoadByName(string templateName);

        IEnumerable<FunctionBlock> LoadAll();

        void Clear();

        bool Contains(Guid uniqueId);

        /// <summary>
        /// Checks the id together with a modification label, whereas the single-argument overload
        /// checks the id alone.
        /// </summary>
        bool Contains(Guid uniqueId, Guid modificationLabel);

        bool ContainsByModificationLabel(Guid modificationLabel);

        void RemoveById(Guid id);

        FunctionBlock LoadByModificationLabel(Guid modificationLabel);

        /// <summary>
        /// Returns the function blocks associated with the given program element id.
        /// </summary>
        IEnumerable<FunctionBlock> LoadAllUsages(Guid programElementUId);
        
        /// <summary>
        /// Returns only the ids of the nested elements for the given element, not the blocks
        /// themselves.
        /// </summary>
        IEnumerable<Guid> LoadNestedElementsByUniqueId(Guid programElementId);
    }
}
