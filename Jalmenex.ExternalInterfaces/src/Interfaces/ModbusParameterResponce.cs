using System.Collections.Generic;
using System.Linq;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Parameters read from or written to the device, each with the error that it met or null.
    /// </summary>
    public sealed class ModbusParameterResponce : Responce
    {
        public ModbusParameterResponce(IEnumerable<ModbusParameter> parameters, IEnumerable<string> errors) : base(null)
        {
            Parameters = parameters.ToList();
            Errors = errors.ToList();
        }

        public IReadOnlyList<ModbusParameter> Parameters { get; }

        /// <summary>
        /// Error of the parameter at the same index, or null.
        /// </summary>
        public IReadOnlyList<string> Errors { get; }
    }
}
