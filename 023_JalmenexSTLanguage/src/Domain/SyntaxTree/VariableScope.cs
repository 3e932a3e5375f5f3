namespace Jalmenex.STLanguage.Domain.SyntaxTree
{
    /// <summary>
    /// Public variables are seen by callers: inputs and outputs. Private ones are locals.
    /// </summary>
    public enum VariableScope
    {
        Public,
        Private
    }
}
