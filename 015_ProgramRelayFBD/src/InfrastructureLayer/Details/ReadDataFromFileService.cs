/*
 * Returns a file's lines through File.ReadLines, as a sequence that is read lazily.
 */
using System.Collections.Generic;
using System.IO;

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    internal sealed class ReadDataFromFileService
    {
        public IEnumerable<string> Read(string fileName)
        {
            return File.ReadLines(fileName);
        }
    }
}
