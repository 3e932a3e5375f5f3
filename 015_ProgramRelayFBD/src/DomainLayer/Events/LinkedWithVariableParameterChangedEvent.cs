using DomainTemplates;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Represents an event occurring when there is a change in the parameter that is linked to the network variable in the project.
    /// </summary>
    internal sealed class LinkedWithVariableParameterChangedEvent : DomainEvent
    {
        /// <summary>
        /// The location identifies the parameter linked to a network variable. Subscribers look up
        /// the parameter and its link from this location.
        /// </summary>
        public LinkedWithVariableParameterChangedEvent(ParameterLocation parameterLocation)
        {
            ParameterLocation = parameterLocation;
        }

        /// <summary>
        /// The location of parameter linked with modbus variable
        /// </summary>
        public ParameterLocation ParameterLocation { get; }
    }
}
