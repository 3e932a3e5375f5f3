using System;

namespace ProgramRelayFBD.ApplicationLayer.OnlineResources.BoundaryObjects
{
    /// <summary>
    /// Данные компонента устройства из локальной библиотеки компонентов.
    /// </summary>
    public class DeviceComponentData : LocalLibraryComponentData
    {
        /// <summary>
        /// Идентификатор модификации устройства.
        /// </summary>
        public Guid UniqueId { get; }

        /// <summary>
        /// A device entry carries only the modification id, with no name or path.
        /// </summary>
        public DeviceComponentData(Guid uniqueId)
        {
            UniqueId = uniqueId;
        }
    }
}
