/*
 * Writes a sequence of bytes to the named file asynchronously.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters
{
    public interface IWriteDataToFileService
    {
        Task Write(IEnumerable<byte> data, string fileName);
    }
}
