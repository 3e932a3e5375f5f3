using Jalmenex.STLanguage.Domain.Compilation;

namespace Jalmenex.STLanguage.Infrastructure.Adapters.Compilation
{
    /// <summary>
    /// The compilation units of the open program by source file id.
    /// </summary>
    public interface IUnitCollection
    {
        /// <summary>
        /// Returns null for an id without a unit.
        /// </summary>
        ICompilationUnit GetCompilationUnit(string sourceFileId);
    }
}
