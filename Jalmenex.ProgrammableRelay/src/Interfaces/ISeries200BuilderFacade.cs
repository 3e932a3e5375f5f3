using System;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelay.Interfaces
{
    /// <summary>
    /// Facade through which the builders of a series 200 device reach the program being built.
    /// </summary>
    public interface ISeries200BuilderFacade : IBuilderFacade
    {
        /// <summary>
        /// The program variable of the project variable with the given id.
        /// </summary>
        IRealVariable GetVariable(Guid idVariable);
    }
}
