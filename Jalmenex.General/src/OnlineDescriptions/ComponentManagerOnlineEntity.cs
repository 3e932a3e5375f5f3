using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalmenex.General.Interfaces;

namespace Jalmenex.General.OnlineDescriptions
{
    /// <summary>
    /// Component offered by the online component base, as read from its XML list. The file names
    /// are relative to the base.
    /// </summary>
    public abstract class ComponentManagerOnlineEntity : IComponentDescription, INotifyPropertyChanged
    {
        private bool? _inProjectState;
        private bool? _inLibraryState;
        private bool _isSelected;
        private bool _visible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract ComponentTypesEnum Type { get; }

        public Guid UniqueId { get; set; }

        public Guid ModificationId { get; set; }

        public string Name { get; set; }

        public string GroupName { get; set; }

        public string Description { get; set; }

        public List<string> Tags { get; set; } = new List<string>();

        /// <summary>
        /// File of the component itself.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// File with the description shown for the component; may be empty.
        /// </summary>
        public string FileDescription { get; set; }

        /// <summary>
        /// File with the metadata of the component.
        /// </summary>
        public string FileMetaData { get; set; }

        /// <summary>
        /// Lowest program version that can load the component, in the form that Version.Parse
        /// reads.
        /// </summary>
        public string MinRequiredVersion { get; set; }

        public bool? InProjectState
        {
            get => _inProjectState;
            set => SetField(ref _inProjectState, value);
        }

        public bool? InLibraryState
        {
            get => _inLibraryState;
            set => SetField(ref _inLibraryState, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetField(ref _isSelected, value);
        }

        /// <summary>
        /// Whether the component passes the filters of the list that shows it.
        /// </summary>
        public bool Visible
        {
            get => _visible;
            set => SetField(ref _visible, value);
        }

        public bool CheckTags(IEnumerable<string> tags)
        {
            return tags.Any(Tags.Contains);
        }

        private void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
