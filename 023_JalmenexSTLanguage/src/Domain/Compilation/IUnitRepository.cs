namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// Finds the compiled units by the id of their source file.
    /// </summary>
    public interface IUnitRepository
    {
        /// <summary>
        /// Returns null when the file holds no function block.
        /// </summary>
        FunctionBlockTemplate LoadFunctionBlockBySourceFileId(string sourceFileId);
    }
}
