/*
 * Holds the client's XML-serialized settings: a non-empty feed source, a list of tags and the
 * package entries to manage. The public constructor rejects an empty source and null lists. The
 * private parameterless constructor lets XmlSerializer build instances. Explicit interface members
 * expose the same lists to IConfiguration readers as plain sequences.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ContentUpdater.Configurations
{
    [Serializable]
    [XmlRoot("ClientConfiguration")]
    public class ClientConfiguration:IConfiguration
    {
        private ClientConfiguration(){}
        public ClientConfiguration(string source, List<string> tags,List<PackageConfig> packages)
        {
            if (string.IsNullOrEmpty(source))
                throw new ArgumentNullException(nameof(source));
            Source = source;
            Tags = tags ?? throw new ArgumentNullException(nameof(tags));
            Packages = packages ?? throw new ArgumentNullException(nameof(packages));
        }
        
       [XmlElement(IsNullable = false)]
        public string Source { get; set; }

        [XmlArray()]
        [XmlArrayItem(ElementName = "Tag")]
        public List<string> Tags { get; set; }

        [XmlArray()]
        [XmlArrayItem(ElementName = "Package")]
        public List<PackageConfig> Packages { get; set; }

        IEnumerable<string> IConfiguration.Tags => Tags;

        IEnumerable<IPackageConfig> IConfiguration.Packages => Packages;
    }
}
