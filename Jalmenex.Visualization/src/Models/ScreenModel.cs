using System;
using System.Collections.Generic;

namespace Jalmenex.Visualization.Models
{
    /// <summary>
    /// A screen of the device's display: its name and the lines of text that the device shows on it.
    /// </summary>
    public sealed class ScreenModel
    {
        public Guid UniqueId { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        /// <summary>
        /// The screen that the device shows first after it starts.
        /// </summary>
        public bool IsHomePage { get; set; }

        public List<string> Lines { get; set; } = new List<string>();
    }
}
