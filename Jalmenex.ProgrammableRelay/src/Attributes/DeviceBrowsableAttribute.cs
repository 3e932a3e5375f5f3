using System;

namespace Jalmenex.ProgrammableRelay.Attributes
{
    /// <summary>
    /// Limits the devices for which a property or a value is offered: those of the given model
    /// (all but them when negative) or those whose family keeps its settings in containers of the
    /// given version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class DeviceBrowsableAttribute : Attribute
    {
        /// <summary>
        /// Hardware id of the model; null when the attribute names none.
        /// </summary>
        public string DevValue { get; set; }

        public bool IsNegative { get; set; }

        /// <summary>
        /// Version of the containers of the family; below 0 when the attribute names none.
        /// </summary>
        public int ContainersVersion { get; set; } = -1;
    }
}
