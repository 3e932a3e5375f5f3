using System;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// Column header of a list that selects or clears all its rows.
    /// </summary>
    public interface ISelectionHeaderView
    {
        /// <summary>
        /// Whether all items of the list are chosen; null while only some are.
        /// </summary>
        bool? CheckState { get; set; }

        /// <summary>
        /// Raised when the user checks or clears the header.
        /// </summary>
        event EventHandler SelectionHeaderChanged;
    }
}
