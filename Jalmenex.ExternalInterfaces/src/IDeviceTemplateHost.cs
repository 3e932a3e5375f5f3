using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Host of a module that keeps device templates: it brings template files of older formats to
    /// the current one.
    /// </summary>
    public interface IDeviceTemplateHost
    {
        /// <summary>
        /// Converts the files and gives the names of the converted ones.
        /// </summary>
        Task<IEnumerable<string>> RunDeviceTemplateConverter(IEnumerable<string> fileNames);
    }
}
