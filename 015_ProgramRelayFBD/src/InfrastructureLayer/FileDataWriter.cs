/*
 * Writes a byte buffer to the file at a fixed path. Each Write call recreates the file, so only
 * the last buffer stays on disk.
 */
using System;
using System.IO;
using Jalmenex.General.Interfaces;

namespace ProgramRelayFBD.InfrastructureLayer
{
    internal sealed class FileDataWriter : IDataWriter
    {
        private readonly string _fileName;

        public FileDataWriter(string fileName)
        {
            _fileName = fileName;
        }

        public void SeekPositionFromBegin(int position)
        {
            // Seeking always throws NotSupportedException, so callers cannot position writes.
            throw new NotSupportedException();
        }

        public void Write(byte[] data)
        {
            // File.Create truncates an existing file or creates a new one.
            using (var fileStream = File.Create(_fileName))
            {
                fileStream.Write(data, 0, data.Length);
            }
        }
    }
}
