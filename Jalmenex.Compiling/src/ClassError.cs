namespace Jalmenex.Compiling
{
    /// <summary>
    /// Class of a compilation error: how the error is shown and whether it stops the work that
    /// needs the program. None, the default, stops it.
    /// </summary>
    public enum ClassError
    {
        None,
        Default,
        Information,
        Warning,
        Error,
        Event,
        NotHandled,
        CompilerError,
        CompilationError,
        InternalCompilerError
    }
}
