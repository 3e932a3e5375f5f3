/*
 * Reads and writes the application settings as XML, translating between the domain
 * ConfigApplication and its store model. Read gives the translator null when the file does not
 * exist. Write creates the folder first and then replaces the whole file.
 */
using System.IO;
using System.Xml.Serialization;
using Jalmenex.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Settings.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Settings
{
    /// <summary>
    /// XML file of the application settings in the user's data of the program. A missing file
    /// reads as the default settings.
    /// </summary>
    internal static class ConfigApplicationFile
    {
        /// <summary>
        /// One serializer for the store model type is built once and shared by Read and Write.
        /// </summary>
        private static readonly XmlSerializer _serializer = new XmlSerializer(typeof(ConfigApplicationStoreModel));

        private static string FilePath => Path.Combine(Brand.Current.UserApplicationDataPath, "ConfigApplication.xml");

        internal static ConfigApplication Read()
        {
            if (!File.Exists(FilePath))
                return ConfigApplicationTranslator.From(null);

            using (var stream = File.OpenRead(FilePath))
            {
                // Content that does not match the store model makes Deserialize throw
                // InvalidOperationException, which reaches the caller.
                return ConfigApplicationTranslator.From((ConfigApplicationStoreModel)_serializer.Deserialize(stream));
            }
        }

        internal static void Write(ConfigApplication config)
        {
            // File.Create throws when the folder is absent, so the folder is created first;
            // CreateDirectory does nothing when it already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            using (var stream = File.Create(FilePath))
            {
                _serializer.Serialize(stream, ConfigApplicationTranslator.To(config));
            }
        }
    }
}
