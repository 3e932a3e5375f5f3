/*
 * Contract for unpacking a package stream into a location under the given package id.
 */
using System.IO;
using System.Threading.Tasks;

namespace ContentUpdater.Services
{
    public interface IExtractNugetPackagesService
    {
        Task ExtractNugetPackage(Stream data, string packageLocation, string packageId);
    }
}
