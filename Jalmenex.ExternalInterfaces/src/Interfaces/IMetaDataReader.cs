using System.IO;
using System.Threading.Tasks;
using Jalmenex.General;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Reads the description of a library component of the given kind.
    /// </summary>
    public interface IMetaDataReader
    {
        /// <summary>
        /// Reads from a component file, a zip archive with the description as one of its entries.
        /// </summary>
        Task<ComponentMetaDataBase> ReadFromZipStreamAsync(Stream stream, ComponentTypesEnum componentType);

        /// <summary>
        /// Reads from a stream that holds the description alone.
        /// </summary>
        Task<ComponentMetaDataBase> ReadFromStreamAsync(Stream stream, ComponentTypesEnum componentType);
    }
}
