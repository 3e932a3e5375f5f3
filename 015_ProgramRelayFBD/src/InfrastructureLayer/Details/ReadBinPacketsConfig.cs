/*
 * Chooses the folder for bin packets. If BinPackets.cfg exists in the current working directory
 * and has at least one line, its first line is taken relative to the roaming application data
 * folder. Otherwise, the WinForms user app data path is used.
 */
using System;
using System.IO;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    internal sealed class ReadBinPacketsConfig
    {
        const string BinPacketsFileName = "BinPackets.cfg";

        public string ReadPath()
        {
            if (File.Exists(BinPacketsFileName))
            {
                var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                var lines = File.ReadLines(BinPacketsFileName).ToList();
                if (lines.Any())
                {
                    // A rooted first line makes Path.Combine ignore appDataPath.
                    return Path.Combine(appDataPath, lines.First());
                }
            }
            return System.Windows.Forms.Application.UserAppDataPath;
        }
    }
}
