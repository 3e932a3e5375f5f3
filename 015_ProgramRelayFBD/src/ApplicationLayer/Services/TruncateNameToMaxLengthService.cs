/*
 * Caps names at 200 characters, so a 250-character name keeps its first 200. Shorter names are
 * returned as they are, and GetMaxLength exposes the same limit.
 */
using ProgramRelayFBD.ApplicationLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
    internal class TruncateNameToMaxLengthService : ITruncateNameToMaxLengthService
    {
        private const int MaxNameLength = 200;

        public string Truncate(string name)
        {
            return name.Length <= MaxNameLength ? name : name.Remove(MaxNameLength, name.Length - MaxNameLength);
        }

        public int GetMaxLength()
        {
            return MaxNameLength;
        }
    }
}
