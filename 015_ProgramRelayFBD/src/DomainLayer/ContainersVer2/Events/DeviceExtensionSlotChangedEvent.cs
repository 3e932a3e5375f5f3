/*
 * A domain event that carries an extension module model whose slot changed; it only keeps the
 * reference given to the constructor, with no validation or copy.
 */
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// изменить слот расширения в описании устройства
    /// </summary>
    public sealed class DeviceExtensionSlotChangedEvent : DomainEvent
    {
        #region Constructors

        public DeviceExtensionSlotChangedEvent(IDeviceModuleModelInfo model)
        {
            DeviceExtensionModel = model;
        }

        #endregion

        #region Public Properties

        public IDeviceModuleModelInfo DeviceExtensionModel { get; }

        #endregion
    }
}
