using System;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Макрос содержит сам себя: прямо или через вложенные макросы.
    /// </summary>
    public class RecursionInfiniteException : Exception
    {
        public RecursionInfiniteException()
        {
        }

        public RecursionInfiniteException(string text) : base(text)
        {
        }

        public RecursionInfiniteException(string text, Jalmenex.General.Interfaces.IDocument document) : base(text)
        {
            Document = document;
        }

        /// <summary>
        /// Документ, в котором найдена рекурсия.
        /// </summary>
        public Jalmenex.General.Interfaces.IDocument Document { get; }
    }
}
