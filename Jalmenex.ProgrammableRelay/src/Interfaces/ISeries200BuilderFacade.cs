using System;
using System.Collections.Generic;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelay.Interfaces
{
    /// <summary>
    /// Facade through which the builders of a series 200 device reach the program being built.
    /// </summary>
    public interface ISeries200BuilderFacade : IBuilderFacade, IMasterModbusCollection
    {
        /// <summary>
        /// The program variable of the project variable with the given id.
        /// </summary>
        IRealVariable GetVariable(Guid idVariable);

        /// <summary>
        /// Puts a block of data in the constant memory of the device.
        /// </summary>
        void Write(IList<byte> data);

        /// <summary>
        /// Number of the block written last to the constant memory.
        /// </summary>
        uint GetLastId();
    }
}
