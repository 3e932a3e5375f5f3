using System;
using Jalmenex.ExternalInterfaces;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Устройство сети RS-485 из проекта прежней версии; сохраняется в прежнем виде.
    /// </summary>
    [Serializable]
    public sealed class OldRs485DeviceModel : BaseRs485DeviceModel
    {
        public OldRs485DeviceModel(Rs485DeviceSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
            : base(snapshot, nodeContainerFactory)
        {
        }

        protected override uint Version => 1;
    }
}
