using Jalmenex.ExternalInterfaces;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Интерфейс RS-485 из проекта прежней версии; сохраняется в прежнем виде.
    /// </summary>
    public sealed class OldInterfaceRs485Model : BaseInterfaceRs485Model
    {
        public OldInterfaceRs485Model(Rs485InterfaceSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
            : base(snapshot, nodeContainerFactory)
        {
        }

        protected override uint Version => 1;
    }
}
