namespace Jalmenex.STLanguage.SourceModel
{
    /// <summary>
    /// A change of the source that the editor offers to the user.
    /// </summary>
    public interface ICodeAction
    {
    }
}
