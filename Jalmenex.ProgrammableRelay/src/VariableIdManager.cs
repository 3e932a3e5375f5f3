using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Hands out the ids of the parameters that the program adds to the device, counting down
    /// from the top one.
    /// </summary>
    public class VariableIdManager
    {
        private int _nextId;

        public VariableIdManager(int maxId)
        {
            _nextId = maxId;
        }

        /// <summary>
        /// The lowest id that may be handed out.
        /// </summary>
        public int MinId { get; set; }

        public int GetNextVariableId()
        {
            if (_nextId < MinId)
            {
                throw new InvalidOperationException("No free parameter id is left above " + MinId + ".");
            }

            return _nextId--;
        }
    }
}
