/*
 * Looks up a firmware file path in the current user's registry under a key named by the hex loader
 * version, and opens that file, returning null when the key or value is missing.
 */
using Microsoft.Win32;
using System.Globalization;
using System.IO;

namespace Jalmenex.ExternalData
{
    internal sealed class FirmwareFinderFromRegistry : FirmwareFinder
    {
        public FirmwareFinderFromRegistry(FirmwareFinder next = null) : base(next)
        {
        }

        protected override Stream GetFirmware(int deviceLoaderVersion)
        {
            string version = deviceLoaderVersion.ToString("X", CultureInfo.InvariantCulture);

            object value = Registry.GetValue($@"HKEY_CURRENT_USER\Software\JALMENEX\JALMENEX Logic\Firmwares\{version}", "File", null);
            if (value == null)
            {
                return null;
            }

            return File.OpenRead(value.ToString());
        }
    }
}
