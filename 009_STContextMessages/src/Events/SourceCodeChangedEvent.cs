using CommandProcessor;
using System;

namespace STContext.Messages.Events
{
    /// <summary>
    /// Событие о том, что изменился исходный код
    /// </summary>
    public class SourceCodeChangedEvent : Event
    { 
        /// <summary>
        /// Идентификатор документа, связанного с исходным кодом
        /// </summary>
        public Guid SourceFileId { get; }

        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; }

        /// <summary>
        /// Создать экземпляр класса
        /// </summary>
        /// <param name="sourceFileId">Идентификатор документа, связанного с исходным кодом</param>
        /// <param name="code">Код</param>
        public SourceCodeChangedEvent(Guid sourceFileId, string code)
        {
            // The code is the full text as given, not a difference from the previous text.
            SourceFileId = sourceFileId;
            Code = code;
        }
    }
}
