using CommandProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace STContext.Messages.CommandResults
{
    /// <summary>
    /// Reply with the ids of the units that the exported unit needs and that do not compile.
    /// </summary>
    public class VerifyCompilationUnitBeforeExportingResult : CommandResult
    {
        public Guid[] CompilationUnitsWithErrors { get; }

        public VerifyCompilationUnitBeforeExportingResult(IEnumerable<Guid> compilationUnitsWithErrors)
        {
            this.CompilationUnitsWithErrors = compilationUnitsWithErrors.ToArray();
        }
    }
}
