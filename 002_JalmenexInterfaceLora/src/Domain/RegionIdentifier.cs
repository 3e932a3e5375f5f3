/*
 * LoRaWAN regional parameter sets; each Display name supplies the text shown for a member, since
 * identifiers cannot hold the parentheses used in names such as AS923(2).
 */
using System.ComponentModel.DataAnnotations;

namespace Jalmenex.InterfaceLora.Domain
{
    internal enum RegionIdentifier
    {
        [Display(Name = "EU868")]
        Eu868,
        [Display(Name = "US915")]
        Us915,
        [Display(Name = "CN779")]
        Cn779,
        [Display(Name = "EU433")]
        Eu433,
        [Display(Name = "AU915")]
        Au915,
        [Display(Name = "CN470")]
        Cn470,
        [Display(Name = "AS923")]
        As923,
        [Display(Name = "AS923(2)")]
        As923_2,
        [Display(Name = "AS923(3)")]
        As923_3,
        [Display(Name = "KR920")]
        Kr920,
        [Display(Name = "IN865")]
        In865,
        [Display(Name = "RU864")]
        Ru864,
        /// <summary>
        /// Declared last, after Ru864, so its underlying number is 12 rather than one next to the
        /// other AS923 members; inserting a member above it would renumber it.
        /// </summary>
        [Display(Name = "AS923(4)")]
        As923_4,
    }
}
