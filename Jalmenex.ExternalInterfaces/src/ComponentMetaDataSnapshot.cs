/*
 * Holds a fixed set of values describing one component, all given to the constructor and read
 * through get-only properties, so a snapshot never changes after it is made.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Copy of the description of a library component, taken for storing or restoring it.
    /// </summary>
    public sealed class ComponentMetaDataSnapshot
    {
        public ComponentMetaDataSnapshot(
            string name,
            Guid uniqueId,
            Guid modificationId,
            string groupName,
            string author,
            string description,
            IEnumerable<string> tags,
            DateTime modificationDateTime,
            DateTime creationDateTime,
            Image image)
        {
            Name = name;
            UniqueId = uniqueId;
            ModificationId = modificationId;
            GroupName = groupName;
            Author = author;
            Description = description;
            // The tags are read once into a new array, so later changes to the sequence passed in
            // do not show here. A null sequence gives an empty list rather than null.
            Tags = (tags ?? Enumerable.Empty<string>()).ToArray();
            ModificationDateTime = modificationDateTime;
            CreationDateTime = creationDateTime;
            // The image is kept as the same object that was passed in, not a copy, so changes made
            // to it elsewhere show through this snapshot.
            Image = image;
        }

        public string Name { get; }

        public Guid UniqueId { get; }

        public Guid ModificationId { get; }

        public string GroupName { get; }

        public string Author { get; }

        public string Description { get; }

        public IReadOnlyList<string> Tags { get; }

        public DateTime ModificationDateTime { get; }

        public DateTime CreationDateTime { get; }

        public Image Image { get; }
    }
}
