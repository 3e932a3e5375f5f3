using System.Collections.Generic;
using Jalmenex.STLanguage.Domain.Documentation;

namespace Jalmenex.STLanguage.Application.BoundaryObjects
{
    public class FunctionBlockData
    {
        /// <summary>
        /// The invoked source file ids are those of the units the block calls; null when none is
        /// known.
        /// </summary>
        public FunctionBlockData(CompilationUnitData unitData, FunctionBlockTemplateDocumentation documentation, IEnumerable<string> invokedSourceFileIds)
        {
            UnitData = unitData;
            Documentation = documentation;
            InvokedSourceFileIds = invokedSourceFileIds;
        }

        public CompilationUnitData UnitData { get; }
        public FunctionBlockTemplateDocumentation Documentation { get; }
        public IEnumerable<string> InvokedSourceFileIds { get; }
    }
}
