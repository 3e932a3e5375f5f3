/*
 * Describes one package entry in the client configuration: its id, requested version and install
 * location. The public constructor throws on an empty id or version but stores the install
 * location as given, null included. The private parameterless constructor exists for
 * XmlSerializer.
 */
using System;
using System.Xml.Serialization;

namespace ContentUpdater.Configurations
{
    [Serializable]
    public class PackageConfig:IPackageConfig
    {
        private PackageConfig() {   }
        public PackageConfig(string id,string version, string installLocation)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException(nameof(id));
            Id =  id;
            if (string.IsNullOrEmpty(version))
                throw new ArgumentNullException(nameof(version));
            Version = version;
            InstallLocation = installLocation;
        }

       [XmlElement(IsNullable = false)]
        public string Id { get; set; }

        [XmlElement(IsNullable = false)]
        public string Version { get; set; }

        private string _installLocation;
        [XmlElement(IsNullable = false)]
        public string InstallLocation
        {
            get { return _installLocation; }
            set { _installLocation = value; }
        }
    }
}
