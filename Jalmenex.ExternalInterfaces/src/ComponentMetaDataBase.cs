using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Description of a library component: its identity, authorship, tags and picture.
    /// </summary>
    [Serializable]
    public abstract class ComponentMetaDataBase : IComponentDescription, IViewableMetaData, INotifyPropertyChanged
    {
        private bool? _inProjectState;
        private bool? _inLibraryState;
        private bool _isSelected;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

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

        public List<string> Tags { get; set; }

        public DateTime CreationDateTime { get; set; }

        public DateTime ModificationDateTime { get; set; }

        public Image Image { get; set; }

        /// <summary>
        /// What tells this component from others: its kind and unique id.
        /// </summary>
        public virtual ComponentUniquenessAttribute UniquenessAttribute => new TypeAndIdUniquenessAttribute(Type, UniqueId);

        /// <summary>
        /// Whether the component is loaded into the project; null while it is not known.
        /// </summary>
        public bool? InProjectState
        {
            get => _inProjectState;
            set
            {
                if (_inProjectState == value)
                    return;

                _inProjectState = value;
                OnPropertyChanged(nameof(InProjectState));
            }
        }

        /// <summary>
        /// Whether the component is in the local library; null while it is not known.
        /// </summary>
        public bool? InLibraryState
        {
            get => _inLibraryState;
            set
            {
                if (_inLibraryState == value)
                    return;

                _inLibraryState = value;
                OnPropertyChanged(nameof(InLibraryState));
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Reads metadata in the binary form of the component files of older versions (their
        /// ".mtd" entry). The stream is read from its start.
        /// </summary>
        public static ComponentMetaDataBase LoadFromStream(Stream stream)
        {
            if (stream.CanSeek)
                stream.Seek(0, SeekOrigin.Begin);

            return (ComponentMetaDataBase)new BinaryFormatter().Deserialize(stream);
        }

        public bool CheckTags(IEnumerable<string> tags)
        {
            return tags.Any(Tags.Contains);
        }

        /// <summary>
        /// Control that shows the details of the component, or null when it has none.
        /// </summary>
        public virtual Control CreateMetaDataView()
        {
            return null;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected ComponentMetaDataSnapshot CreateMetaDataSnapshot()
        {
            return new ComponentMetaDataSnapshot(Name, UniqueId, ModificationId, GroupName, Author, Description,
                Tags, ModificationDateTime, CreationDateTime, Image);
        }

        private sealed class TypeAndIdUniquenessAttribute : ComponentUniquenessAttribute
        {
            private readonly ComponentTypesEnum _type;
            private readonly Guid _uniqueId;

            public TypeAndIdUniquenessAttribute(ComponentTypesEnum type, Guid uniqueId)
            {
                _type = type;
                _uniqueId = uniqueId;
            }

            protected override ComponentTypesEnum ComponentType => _type;

            protected override IEnumerable<object> GetEqualityAttributes()
            {
                yield return _type;
                yield return _uniqueId;
            }
        }
    }
}
