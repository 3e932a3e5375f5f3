using System.Threading.Tasks;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Host of the clock module: reads and writes the clock of the device.
    /// </summary>
    public interface IDateTimeContainerHost : IModuleHost
    {
        Task<RealDateTime> ReadDateTimeAsync();

        Task WriteDateTimeAsync(RealDateTime realDateTime);
    }
}
