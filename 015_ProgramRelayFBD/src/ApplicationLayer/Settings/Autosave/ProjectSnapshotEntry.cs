/*
 * Named chunk of snapshot bytes; a null, empty or whitespace name throws ArgumentException.
 * IsEmpty is stored as given rather than derived from Data.
 */
using System;

namespace ProgramRelayFBD.ApplicationLayer.Settings.Autosave
{
    public sealed class ProjectSnapshotEntry
    {
        public string Name { get; }
        public ReadOnlyMemory<byte> Data { get; }
        public bool IsEmpty { get; }

        public ProjectSnapshotEntry(string name, ReadOnlyMemory<byte> data, bool isEmpty)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentException("Value cannot be null or whitespace", nameof(name));
            }

            Name = name;
            Data = data;
            IsEmpty = isEmpty;
        }
    }
}
