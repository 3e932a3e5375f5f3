using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Jalmenex.DeviceContainersVer2.Services
{
    /// <summary>
    /// Writes and reads container descriptions as the bytes of their files.
    /// </summary>
    public interface IDescriptionItemSerializer
    {
        IEnumerable<byte> Serialize(IEnumerable<DescriptionItem> items);

        IEnumerable<DescriptionItem> Deserialize(Stream stream);

        Task<IEnumerable<DescriptionItem>> DeserializeAsync(Stream stream);
    }
}
