/*
 * Plain holder of a device template's details for a view: a header, an image, two texts and its
 * variable rows.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Jalmenex.InterfaceRs485.InfrastructureLayer.Adapters
{
    /// <summary>
    /// Details of a device template for display.
    /// </summary>
    public sealed class DeviceTemplateMetaDataViewModel
    {
        public string HeaderText { get; set; }

        public Image Image { get; set; }

        public string CreationData { get; set; }

        public string ModificationData { get; set; }

        /// <summary>
        /// Starts as an empty list, so it is null only if a caller sets it so.
        /// </summary>
        public IReadOnlyCollection<DevicePinViewModel> Pins { get; set; } = new List<DevicePinViewModel>();
    }
}
