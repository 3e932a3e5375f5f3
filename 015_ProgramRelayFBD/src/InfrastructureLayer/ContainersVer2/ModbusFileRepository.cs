/*
 * Opens a Modbus file for reading; the caller owns and disposes the returned stream.
 */
using System.IO;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
  internal sealed class ModbusFileRepository : IModbusFileRepository
  {
    public Stream LoadFromFile(string fileName)
    {
      return File.OpenRead(fileName);
    }
  }
}
