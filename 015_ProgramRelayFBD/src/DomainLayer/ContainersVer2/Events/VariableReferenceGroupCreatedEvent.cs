using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary> 
    /// There are references to variables from container were creates.
    /// </summary>
    public class VariableReferenceGroupCreatedEvent : DomainEventAsync
    {
        #region Constructors

        /// <summary>
        /// Сreates the container and other domain event.
        /// </summary>
        /// <remarks>
        /// For all objects set references.
        /// </remarks>
        /// <param name="events">other domain events</param>
        /// <param name="deviceDescription">reference to deviceDescription</param>
        /// <param name="variableInfoRepository">репозиторий сетевых переменных</param>
        public VariableReferenceGroupCreatedEvent(IEnumerable<VariableReferenceFromContainerCreatedEvent> events,
            DeviceDescription deviceDescription, IVariableInfoRepository variableInfoRepository)
        {
            // The events are copied into an array, so later changes to the source sequence do not
            // affect this group.
            DeviceDescription = deviceDescription;
            VariableInfoRepository = variableInfoRepository;
            // A null sequence throws here.
            Events = events.ToArray();
        }

        #endregion
        
        #region Public properties

        /// <summary>
        /// Events.
        /// </summary>
        public VariableReferenceFromContainerCreatedEvent[] Events { get; }

        /// <summary>
        /// Reference to compilable container.
        /// </summary>
        public DeviceDescription DeviceDescription { get; }

        /// <summary>
        /// репозиторий сетевых переменных
        /// </summary>
        public IVariableInfoRepository VariableInfoRepository { get; }

        #endregion
    }
}
