using System.Threading.Tasks;

namespace Jalmenex.DeviceContainersVer2
{
    /// <summary>
    /// Runs the program builder of a device.
    /// </summary>
    public interface IBuildingProgramService
    {
        /// <summary>
        /// Runs the builder and waits for it.
        /// </summary>
        /// <param name="executingFileName">The builder, a batch file.</param>
        /// <param name="generatingFileName">The file that the builder makes.</param>
        /// <param name="logFileName">The file that the builder's output goes to.</param>
        /// <returns>Path of the file made.</returns>
        Task<string> RunExecutableFileAsync(string executingFileName, string generatingFileName, string logFileName);
    }
}
