using System.Threading;
using System.Threading.Tasks;
using ProgramRelayFBD.ApplicationLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineDebugging
{
    /// <summary>
    /// Online debugging start dialog; the token cancels waiting for it.
    /// </summary>
    public interface IShowStartOnlineDebugView
    {
        /// <summary>
        /// Отображает окно СО и прислушивается к ошибкам во время конфигурирования режима СО
        /// </summary>
        public Task<AllowedOnlineDebugMode> ShowDialog(StartOnlineDebugCommand startOnlineDebugCommand, 
            System.Windows.Forms.IWin32Window owner, StartOnlineDebugPresenter startOnlineDebugPresenter, 
            CancellationToken token);
    }
}
