using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain.Compilation;
using Jalmenex.STLanguage.Domain.SyntaxTree;

namespace Jalmenex.STLanguage.Domain
{
    /// <summary>
    /// The names seen from inside one function or function block: its variables, the function
    /// block templates and the functions. Names are matched case-insensitively, as in the language.
    /// </summary>
    public class ProgramEnvironment
    {
        private readonly IReadOnlyCollection<IVariable> _variables;
        private readonly IReadOnlyCollection<FunctionBlockTemplate> _functionBlockTemplates;
        private readonly IReadOnlyCollection<IFunction> _functions;

        public ProgramEnvironment(
            string sourceFileId,
            IEnumerable<IVariable> variables,
            IEnumerable<FunctionBlockTemplate> functionBlockTemplates,
            IEnumerable<IFunction> functions)
        {
            SourceFileId = sourceFileId;
            _variables = variables.ToArray();
            _functionBlockTemplates = functionBlockTemplates.ToArray();
            _functions = functions.ToArray();
        }

        public string SourceFileId { get; }

        /// <summary>
        /// Returns null for a name that is not declared.
        /// </summary>
        public IVariable GetVariable(string name)
        {
            return _variables.FirstOrDefault(item => IsSameName(item.Name, name));
        }

        public FunctionBlockTemplate GetFunctionBlockTemplate(string name)
        {
            return _functionBlockTemplates.FirstOrDefault(item => IsSameName(item.Name, name));
        }

        public IFunction GetFunction(string name)
        {
            return _functions.FirstOrDefault(item => IsSameName(item.Name, name));
        }

        private static bool IsSameName(string left, string right)
        {
            return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
        }
    }
}
