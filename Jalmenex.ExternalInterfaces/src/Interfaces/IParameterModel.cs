using System;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Parameter of the properties of an input or output element.
    /// </summary>
    public interface IParameterModel
    {
        int ParameterId { get; }

        string Name { get; }

        object ParameterValue { get; set; }

        /// <summary>
        /// Raised when the value changes; a handler may cancel the change.
        /// </summary>
        event EventHandler<ValueChangedEventArgs> ValueChanged;
    }
}
