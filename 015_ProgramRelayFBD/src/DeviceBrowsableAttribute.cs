/*
 * Marks a property or field with a comma-separated list of device names that should hide it.
 * IsBrowsable returns false for any listed name, ignoring case.
 */
namespace ProgramRelayFBD
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class DeviceBrowsableAttribute : Attribute
    {
        private readonly List<string> _array = new List<string>();

        public string InvisibleDevices
        {
            get { return _invisibleDevices; }
            set
            {
                _invisibleDevices = value;
                // Each assignment appends to the list instead of replacing it. Only spaces are
                // trimmed, so "A, b" yields "A" and "b".
                _array.AddRange(
                    _invisibleDevices.Split(',').Select(item => item.Trim(' ')));
            }
        }


        internal bool IsBrowsable(string dev)
        {
            return !_array.Exists(item => string.Equals(item, dev, StringComparison.OrdinalIgnoreCase));
        }

        private string _invisibleDevices;

    }
}
