/*
 * Reads several template files and returns one byte array per file name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmenex.DeviceTemplates.InfrastructureLayer.Adapters
{
    public interface IReadDeviceTemplateFromFileService
    {
        Task<IEnumerable<byte[]>> Read(string[] fileNames);
    }
}
