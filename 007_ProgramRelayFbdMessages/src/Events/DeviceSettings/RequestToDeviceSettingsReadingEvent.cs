using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.DeviceSettings
{
    /// <summary>
    /// Событие. Команда на конфигурацию устройства.
    /// </summary>    
    public class RequestToDeviceSettingsReadingEvent : Event
    {
        /// <summary>
        /// Идентификатор узла устройства.
        /// </summary>
        public Guid TreeNodeUId { get; }

        /// <summary>
        /// The id of the tree node is stored as given, including Guid.Empty.
        /// </summary>
        public RequestToDeviceSettingsReadingEvent(Guid treeNodeUId)
        {
            TreeNodeUId = treeNodeUId;
        }
    }
}
