using System;

namespace Jalmenex.ProgrammableRelay.Exceptions
{
    /// <summary>
    /// Thrown when a reference to a variable leads to no variable of the program.
    /// </summary>
    [Serializable]
    public class InvalidReferenceException : Exception
    {
        public InvalidReferenceException()
        {
        }

        public InvalidReferenceException(string message)
            : base(message)
        {
        }
    }
}
