/*
 * Current-version RS-485 interface model: the base class builds everything from the snapshot and
 * node container factory, and this class only sets Version to 2.
 */
using Jalmenex.ExternalInterfaces;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Интерфейс RS-485 в проекте текущей версии.
    /// </summary>
    public sealed class InterfaceRs485Model : BaseInterfaceRs485Model
    {
        public InterfaceRs485Model(Rs485InterfaceSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
            : base(snapshot, nodeContainerFactory)
        {
        }

        protected override uint Version => 2;
    }
}
