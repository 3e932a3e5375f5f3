using System;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// A parameter that a model writes to the device.
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// The name under which the device knows the parameter.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Short code of the name that the device protocol addresses the parameter by.
        /// </summary>
        ushort HashCode { get; }

        /// <summary>
        /// The type of the value on the device.
        /// </summary>
        Type TypeParameter { get; }

        /// <summary>
        /// Which of the parameters that share the name; meaningful only when HasIndex.
        /// </summary>
        int Index { get; }

        bool HasIndex { get; }

        /// <summary>
        /// The device only gives the value; it is never written.
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// The device only takes the value; it cannot be read back.
        /// </summary>
        bool WriteOnly { get; }

        /// <summary>
        /// The value as text, as it is written to or was read from the device.
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Why the parameter could not be read or written, or null.
        /// </summary>
        string Error { get; }
    }
}
