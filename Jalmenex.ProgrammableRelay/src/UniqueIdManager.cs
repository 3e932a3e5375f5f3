using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Hands out ids counting down from the top one, skipping those already taken.
    /// </summary>
    public class UniqueIdManager
    {
        private readonly HashSet<int> _usedIds;
        private int _nextId;

        public UniqueIdManager(int maxId, IEnumerable<int> usedIds)
        {
            _nextId = maxId;
            _usedIds = new HashSet<int>(usedIds ?? Enumerable.Empty<int>());
        }

        public UniqueIdManager(int maxId)
            : this(maxId, null)
        {
        }

        /// <summary>
        /// The lowest id that may be handed out.
        /// </summary>
        public int MinId { get; set; }

        public int GetNextId()
        {
            while (_usedIds.Contains(_nextId))
            {
                _nextId--;
            }

            if (_nextId < MinId)
            {
                throw new GeneratorException("No free id is left above " + MinId + ".");
            }

            _usedIds.Add(_nextId);
            return _nextId--;
        }
    }
}
