/*
 * Application-layer entry point for sending one categorised analytics event asynchronously.
 */
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.Analytics
{
    public interface IAnalyticsFacade
    {
        Task SendEvent(string category, string data);
    }
}
