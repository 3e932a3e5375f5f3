/*
 * Describes a callable function: its name, return type, parameters, local variables, whether the
 * compiler supplies it, and its documentation, all fixed at construction. Through IFunction,
 * ProgramEnvironment finds it by Name case-insensitively.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.STLanguage.Domain.Documentation;
using Jalmenex.STLanguage.Domain.SyntaxTree;
using StParser.Types;

namespace Jalmenex.STLanguage.Domain
{
    public class Function : IFunction
    {
        public Function(
            string name,
            IStType returnType,
            IEnumerable<Variable> parameters,
            IEnumerable<LocalVariable> localVariables,
            bool isGeneratedByCompiler,
            FunctionDocumentation documentation)
        {
            Name = name;
            ReturnType = returnType;
            // ToArray runs a lazy query once, here, and keeps a copy, so later changes to the
            // caller's collection do not show. A null sequence throws.
            Parameters = parameters.ToArray();
            LocalVariables = localVariables.ToArray();
            IsGeneratedByCompiler = isGeneratedByCompiler;
            Documentation = documentation;
        }

        public string Name { get; }
        public IStType ReturnType { get; }
        public IReadOnlyCollection<Variable> Parameters { get; }
        public IReadOnlyCollection<LocalVariable> LocalVariables { get; }

        /// <summary>
        /// True for the functions the compiler supplies itself, which have no source file.
        /// </summary>
        public bool IsGeneratedByCompiler { get; }
        public FunctionDocumentation Documentation { get; }
    }
}
