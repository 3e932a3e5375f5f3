using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// The generator cannot go on building the program: the unique ids it hands out to the
    /// parameters of the containers are used up.
    /// </summary>
    [Serializable]
    public class GeneratorException : Exception
    {
        public GeneratorException(string message)
            : base(message)
        {
        }
    }
}
