/*
 * Reads a program key as the first four bytes of a key file, taken as an unsigned integer from the
 * brand's project keys folder.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;
using System;
using System.IO;
using Jalmenex.ExternalInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters
{
    public sealed class ProgramKeyReader
    {
        #region Constants

        private const string KeyFileExstension = ".olkey";

        #endregion

        #region Fields

        private readonly IReadFromFileService _readFromFileService;

        #endregion

        #region Constructors

        public ProgramKeyReader(IReadFromFileService readFromFileService) =>
            _readFromFileService = readFromFileService;

        #endregion

        #region Public methods

        /// <summary>
        /// A null or empty name throws at once. Otherwise the name gets the .olkey extension, so
        /// "main" becomes main.olkey under ProjectKeysPath. BinaryReader reads the bytes
        /// little-endian. A file shorter than four bytes throws EndOfStreamException, which passes
        /// through unchanged; only a missing file or folder becomes KeyFileNotFoundException with
        /// the full path.
        /// </summary>
        public uint ReadProgramKeyValue(string keyFileName)
        {
            if (string.IsNullOrEmpty(keyFileName))
            {
                throw new InvalidOperationException(Resources.KeyFileNotDefined);
            }

            string keyFilePath = Path.Combine(
                Brand.Current.ProjectKeysPath,
                keyFileName + KeyFileExstension);

            try
            {
                return _readFromFileService.Read(
                    keyFilePath,
                    stream =>
                    {
                        using var binaryReader = new BinaryReader(stream);
                        return binaryReader.ReadUInt32();
                    });
            }
            catch (Exception exception) when (exception is FileNotFoundException or DirectoryNotFoundException)
            {
                throw new KeyFileNotFoundException(string.Format(
                    Resources.KeyFileNotFound,
                    keyFilePath));
            }
        }

        #endregion
    }
}
