/*
 * Chain of responsibility for locating firmware: each finder tries its own source, and a null
 * result passes the request to the next finder.
 */
using System.IO;

namespace Jalmenex.ExternalData
{
    internal abstract class FirmwareFinder
    {
        protected readonly FirmwareFinder _next;

        protected FirmwareFinder(FirmwareFinder next)
        {
            _next = next;
        }

        /// <summary>
        /// Получить прошивку.
        /// </summary>
        protected abstract Stream GetFirmware(int deviceLoaderVersion);
        
        /// <summary>
        /// Получить прошивку.
        /// </summary>
        internal Stream GetFileFirmware(int deviceLoaderVersion)
        {
            var firmware = GetFirmware(deviceLoaderVersion);
            if (firmware == null)
            {
                if (_next == null)
                    return null;

                // Recursion continues down the chain, so the first non-null stream wins and null
                // means no finder had one.
                firmware = _next.GetFileFirmware(deviceLoaderVersion);
            }

            return firmware;
        }
    }
}
