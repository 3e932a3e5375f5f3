/*
 * Contract for a content client. It restores packages from a feed, lists feed or installed
 * packages, checks which packages need updates, uninstalls one by id and switches the source
 * address. Every operation but the address change returns a task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ContentUpdater
{
    public interface IContentClient
    {
        IConfiguration Configuration { get; }
        Task<RestoreResult> Restore();
        Task<RestoreResult> Restore(IEnumerable<string> ids);
        Task<IEnumerable<Package>> List();
        Task<IEnumerable<Package>> List(IEnumerable<string> tags);
        Task<bool> IsUpdateRequired();
        Task<bool> IsUpdateRequired(string id);
        Task<Dictionary<string,bool>> IsUpdateRequiredByPackage();
        Task<Dictionary<string,string>> IsUpdateRequiredToMaxValidVersion();
        Task<IEnumerable<Package>> InstalledPackages();
        Task UninstallPackage(string id);
        void UpdateSourceAddress(string address);
    }
}
