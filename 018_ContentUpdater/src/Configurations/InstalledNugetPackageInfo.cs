/*
 * Models the package.info file written beside an installed package. It is an XML document with a
 * package root and a metadata element that carries id, title, version and description. The class
 * also holds the naming rules for that file and for the install directory. An internal constructor
 * builds an entry for a package that has no such file. Equality and hashing use only the package
 * id.
 */
using System;
using System.Xml.Serialization;


namespace ContentUpdater.Configurations
{
    [Serializable]
    [XmlRoot("package")]
    public class InstalledNugetPackageInfo
    {
        /// <summary>
        /// Formatted with a package id, so the id "A" gives the file name "A.package.info".
        /// </summary>
        internal static string FileNameTemplate = "{0}.package.info";

        /// <summary>
        /// The install directory is named after the package id itself and is combined with a
        /// package location by callers.
        /// </summary>
        internal static string GetPackageInstallDirectory(string id)
        {
            return id;
        }
        private InstalledNugetPackageInfo(){}

        internal InstalledNugetPackageInfo(string id, string installedVersion)
        {
            Metadata = new MetadataInfo(id, installedVersion);
        }

        [XmlElement(IsNullable = false, ElementName = "metadata")]
        public MetadataInfo Metadata { get; set; }

        public string Id => Metadata.Id;
        public string Title => Metadata.Title;
        public string Version => Metadata.Version;
        public string Description => Metadata.Description;


        [XmlRoot("metadata")]
        public class MetadataInfo
        {
            private MetadataInfo() {}

            internal MetadataInfo(string id, string installedVersion)
            { 
                Id = id;
                Version = installedVersion;
            }

            [XmlElement(IsNullable = false, ElementName = "id")]
            public string Id { get; set; }

            [XmlElement(IsNullable = false, ElementName = "title")]
            public string Title { get; set; }

            [XmlElement(IsNullable = false, ElementName = "version")]
            public string Version { get; set; }

            [XmlElement(ElementName = "description")]
            public string Description { get; set; }

        }

        public override bool Equals(object obj)
        {
            if (obj is InstalledNugetPackageInfo info)
                return Id == info.Id;
            return false;
        }

        /// <summary>
        /// Both Metadata and its Id must be set, since Id reads through Metadata and its hash code
        /// is taken directly.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
