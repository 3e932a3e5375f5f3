/*
 * Carries a compiled unit's source file id, name, pins and instance variables to callers as a
 * read-only snapshot.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain.SyntaxTree;

namespace Jalmenex.STLanguage.Application.BoundaryObjects
{
    /// <summary>
    /// What a compiled function or function block shows outside: its pins and the variables an
    /// instance keeps.
    /// </summary>
    public class CompilationUnitData
    {
        public CompilationUnitData(
            string sourceFileId,
            string name,
            IEnumerable<UnitPin> inputs,
            IEnumerable<UnitPin> outputs,
            IEnumerable<Variable> globalVariables)
        {
            SourceFileId = sourceFileId;
            Name = name;
            // ToArray copies each sequence once, so later changes to the caller's collections do
            // not show here and lazy queries are not run again; a null sequence throws
            // ArgumentNullException.
            Inputs = inputs.ToArray();
            Outputs = outputs.ToArray();
            GlobalVariables = globalVariables.ToArray();
        }

        public string SourceFileId { get; }
        public string Name { get; }
        public IReadOnlyCollection<UnitPin> Inputs { get; }
        public IReadOnlyCollection<UnitPin> Outputs { get; }
        public IReadOnlyCollection<Variable> GlobalVariables { get; }
    }
}
