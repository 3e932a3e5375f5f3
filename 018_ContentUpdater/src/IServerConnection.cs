/*
 * Server access contract: search packages and their versions by term, download one version as a
 * stream, change address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ContentUpdater
{
    interface IServerConnection
    {
        Task<Dictionary<Package, IEnumerable<Version>>> GetServerPackagesByTerm(string searchTerm);
        Task<Stream> DownloadPackage(string id, Version version);
        void UpdateServerAddress(string address);
    }
}
