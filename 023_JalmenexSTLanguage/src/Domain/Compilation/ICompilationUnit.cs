/*
 * Exposes what one parsed and analysed source file offers its users: its id, syntax tree and
 * collected errors.
 */
using System.Collections.Generic;
using Jalmenex.STLanguage.SyntaxTree;
using StParser;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// One analysed source file.
    /// </summary>
    public interface ICompilationUnit
    {
        string SourceFileId { get; }
        AbstractSyntaxTree AST { get; }
        IReadOnlyCollection<ProgramError> Errors { get; }
    }
}
