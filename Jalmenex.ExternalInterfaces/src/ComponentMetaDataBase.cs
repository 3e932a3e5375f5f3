using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Jalmenex.General;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Description of a library component: its identity, authorship, tags and picture.
    /// </summary>
    [Serializable]
    public abstract class ComponentMetaDataBase
    {
        protected ComponentMetaDataBase() : this(null, null, default, default)
        {
        }

        protected ComponentMetaDataBase(Image image, IEnumerable<string> tags, DateTime creationDateTime, DateTime modificationDateTime)
        {
            Image = image;
            Tags = (tags ?? Enumerable.Empty<string>()).ToList();
            CreationDateTime = creationDateTime;
            ModificationDateTime = modificationDateTime;
        }

        protected ComponentMetaDataBase(ComponentMetaDataSnapshot snapshot)
            : this(snapshot.Image, snapshot.Tags, snapshot.CreationDateTime, snapshot.ModificationDateTime)
        {
            Name = snapshot.Name;
            UniqueId = snapshot.UniqueId;
            ModificationId = snapshot.ModificationId;
            GroupName = snapshot.GroupName;
            Author = snapshot.Author;
            Description = snapshot.Description;
        }

        public abstract ComponentTypesEnum Type { get; }

        public string Name { get; set; }

        public Guid UniqueId { get; set; }

        /// <summary>
        /// Changes with every saved change of the component.
        /// </summary>
        public Guid ModificationId { get; set; }

        public string GroupName { get; set; }

        public string Author { get; set; }

        public string Description { get; set; }

        public List<string> Tags { get; }

        public DateTime CreationDateTime { get; set; }

        public DateTime ModificationDateTime { get; set; }

        public Image Image { get; set; }

        /// <summary>
        /// Control that shows the details of the component, or null when it has none.
        /// </summary>
        public virtual Control CreateMetaDataView()
        {
            return null;
        }

        protected ComponentMetaDataSnapshot CreateMetaDataSnapshot()
        {
            return new ComponentMetaDataSnapshot(Name, UniqueId, ModificationId, GroupName, Author, Description,
                Tags, ModificationDateTime, CreationDateTime, Image);
        }
    }
}
