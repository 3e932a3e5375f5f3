/*
 * Looks for firmware under the application base directory in BaseFirmwares/<hex version>,
 * returning null when the folder or .fw file is absent so the chain can continue.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Jalmenex.ExternalData
{
    internal sealed class FirmwareFinderFromDisk : FirmwareFinder
    {
        public FirmwareFinderFromDisk(FirmwareFinder next = null) : base(next)
        {
        }

        protected override Stream GetFirmware(int deviceLoaderVersion)
        {
            string baseDirectory = GetBaseDirectory();
            // Uppercase hex without padding: 418 becomes "1A2", which names both the folder here
            // and the registry key in the registry finder.
            string version = deviceLoaderVersion.ToString("X", CultureInfo.InvariantCulture);

            string firmwaresPath = Path.Combine(baseDirectory, "BaseFirmwares", version);
            if (!Directory.Exists(firmwaresPath))
            {
                return null;
            }

            try
            {
                // SingleOrDefault gives null when there is no .fw file and throws when there are
                // several; the catch turns that into a resource message.
                var verisonFile = Directory.GetFiles(firmwaresPath, "*.fw").SingleOrDefault();
                return verisonFile == null ? null : File.OpenRead(verisonFile);
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException(Properties.Resources.String1);
            }
        }

        private static string GetBaseDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}
