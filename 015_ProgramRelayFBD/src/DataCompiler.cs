using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Данные одного прохода анализа схемы: программа, в которую собираются элементы, и списки
    /// элементов, собираемых в ее начале и конце.
    /// </summary>
    public sealed class DataCompiler
    {
        public DataCompiler(ProgramCode program)
        {
            Program = program;
        }

        /// <summary>
        /// Программа, в которую собираются элементы.
        /// </summary>
        public ProgramCode Program { get; }
    }
}
