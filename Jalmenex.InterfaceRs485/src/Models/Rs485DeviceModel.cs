/*
 * Serializable current-version device model: the base class builds it from the snapshot and node
 * container factory, and this class only sets Version to 2, where OldRs485DeviceModel uses 1.
 */
using System;
using Jalmenex.ExternalInterfaces;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Устройство сети RS-485 в проекте текущей версии.
    /// </summary>
    [Serializable]
    public sealed class Rs485DeviceModel : BaseRs485DeviceModel
    {
        public Rs485DeviceModel(Rs485DeviceSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
            : base(snapshot, nodeContainerFactory)
        {
        }

        protected override uint Version => 2;
    }
}
