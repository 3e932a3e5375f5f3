namespace Jalmenex.STLanguage.Domain.Compilation
{
    /// <summary>
    /// The number of the code network that a function or function block compiles to. Two values
    /// with the same number are the same network.
    /// </summary>
    public readonly struct ProgramNetwork
    {
        public ProgramNetwork(int number)
        {
            Number = number;
        }

        public int Number { get; }
    }
}
