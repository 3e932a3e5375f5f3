/*
 * Opens a stream for a named Modbus file.
 */
using System.IO;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public interface IModbusFileRepository
    {
        Stream LoadFromFile(string fileName);
    }
}
