using System.Collections.Generic;
using Jalmenex.STLanguage.Domain.Documentation;

namespace Jalmenex.STLanguage.Application.BoundaryObjects
{
    public class FunctionData
    {
        /// <summary>
        /// The invoked functions are the source file ids of the functions whose calls changed; null
        /// when none is known.
        /// </summary>
        public FunctionData(CompilationUnitData unitData, FunctionDocumentation documentation, IEnumerable<string> invokedFunctionChanges)
        {
            UnitData = unitData;
            Documentation = documentation;
            InvokedFunctionChanges = invokedFunctionChanges;
        }

        public CompilationUnitData UnitData { get; }
        public FunctionDocumentation Documentation { get; }
        public IEnumerable<string> InvokedFunctionChanges { get; }
    }
}
