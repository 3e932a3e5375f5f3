/*
 * Stores a containers system asynchronously and returns a string result.
 */
using System.Threading.Tasks;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IProgramFileStorage
    {
        Task<string> Store(ContainersVer2System containersVer2System);
    }
}
