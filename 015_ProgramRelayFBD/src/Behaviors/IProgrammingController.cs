using System.IO;
using System.Threading.Tasks;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.Behaviors
{
    /// <summary>
    /// Записывает поток кадров программы в устройство загрузчиком конфигурации.
    /// </summary>
    public interface IProgrammingController
    {
        Task<bool> Programming(Stream framesStream, IDeviceLoader configurationLoader, IMessageStreamOut errorStreamOut);
    }
}
