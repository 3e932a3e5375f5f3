/*
 * Carries the unique ids of the current and the new variable for a descriptor change, plus a
 * cancel flag that event handlers can set.
 */
using System;

using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation.ViewModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Simulation
{
    /// <summary>
    /// Аргументы события изменения дескриптора упорядоченных переменных.
    /// </summary>
    public sealed class VariableDescriptorChangingEventArgs : EventArgs
    {
        public Guid CurrentVariableUniqueId { get; }
        public Guid NewVariableUniqueId { get; }
        /// <summary>
        /// This is the only writable member; both ids are fixed by the constructor and it leaves
        /// this flag false.
        /// </summary>
        public bool IsCanceled { get; set; }

        public VariableDescriptorChangingEventArgs(Guid currentVariableUniqueId, Guid newVariableUniqueId)
        {
            CurrentVariableUniqueId = currentVariableUniqueId;
            NewVariableUniqueId = newVariableUniqueId;
        }
    }
}
