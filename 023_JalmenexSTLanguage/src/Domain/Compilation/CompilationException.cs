using System;

namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// Raised when a program that passed analysis still cannot be turned into code.
    /// </summary>
    public class CompilationException : Exception
    {
        public CompilationException()
        {
        }

        public CompilationException(string message)
            : base(message)
        {
        }
    }
}
