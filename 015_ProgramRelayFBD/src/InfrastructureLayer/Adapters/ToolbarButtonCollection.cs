/*
 * Ordered in-memory list of simulation toolbar command entries. It enumerates in insertion order
 * and supports removal by command id.
 */
using ProgramRelayFBD.ApplicationLayer.Simulation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    internal sealed class ToolbarButtonCollection : IToolbarCommandCollection
    {
        private readonly List<SimulationToolbarCommandEntry> _entries;

        public ToolbarButtonCollection()
        {
            _entries = new List<SimulationToolbarCommandEntry>();
        }

        public void Add(SimulationToolbarCommandEntry entry)
        {
            // Null entries are rejected, but duplicates, including repeated command ids, are
            // accepted.
            _entries.Add(entry ?? throw new ArgumentNullException(nameof(entry)));
        }

        public bool TryRemove(Guid commandUId, out SimulationToolbarCommandEntry? entry)
        {
            // Only the first entry with the id is removed and handed back. On a miss the out value
            // is null and false is returned.
            var index = _entries.FindIndex(item => item.CommandId == commandUId);
            if (index < 0)
            {
                entry = null;
                return false;
            }

            entry = _entries[index];
            _entries.RemoveAt(index);
            return true;
        }

        public void Clear()
        {
            _entries.Clear();
        }

        public IEnumerator<SimulationToolbarCommandEntry> GetEnumerator()
        {
            return _entries.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
