/*
 * Attributes that take a resource key and look the displayed category, display name or description
 * up in the project's Resources table through a ResourceManager.
 */
using System.ComponentModel;
using System.Resources;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD {

    internal sealed class MyCategoryAttribute : CategoryAttribute {
        public MyCategoryAttribute(string categoryKey) : base(categoryKey) { }
        /// <summary>
        /// The base CategoryAttribute calls this lazily, when Category is first read; if the key is
        /// missing the lookup yields null and the base keeps the key text.
        /// </summary>
        protected override string GetLocalizedString(string? key) => _rm.GetString(key!)!;
        private static readonly ResourceManager _rm = new(typeof(Resources));
    }

    internal sealed class MyDisplayNameAttribute : DisplayNameAttribute {
        /// <summary>
        /// Unlike the category, the key is resolved once, when the attribute instance is built by
        /// reflection.
        /// </summary>
        public MyDisplayNameAttribute(string key) : base(rm.GetString(key)!) { }
        private static readonly ResourceManager rm = new(typeof(Resources));
    }

    internal sealed class MyDescriptionAttribute : DescriptionAttribute {
        public MyDescriptionAttribute(string key) : base(rm.GetString(key)!) { }
        private static readonly ResourceManager rm = new(typeof(Resources));
    }

}
