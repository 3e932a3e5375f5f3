using System.Collections.Generic;

namespace Jalmenex.General.Interfaces
{
    /// <summary>
    /// Library component as the component manager lists and filters it.
    /// </summary>
    public interface IComponentDescription
    {
        ComponentTypesEnum Type { get; }

        string Name { get; }

        string Description { get; }

        List<string> Tags { get; }

        /// <summary>
        /// Whether the component is chosen in the manager's list.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Whether the component is loaded into the project; null while it is not known.
        /// </summary>
        bool? InProjectState { get; set; }

        /// <summary>
        /// Whether the component is in the local library; null while it is not known.
        /// </summary>
        bool? InLibraryState { get; set; }

        /// <summary>
        /// True when the component has at least one of the given tags.
        /// </summary>
        bool CheckTags(IEnumerable<string> tags);
    }
}
