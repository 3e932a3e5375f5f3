using System;
using System.IO;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Jalmenex.General;
using ProgramRelayFBD.Macroes;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Macroes
{
    /// <summary>
    /// Доменная сущностниа <see cref="MacroTemplate"/> хранит шаблон макроса, сформированный на основе макроса
    /// <see cref="Macro"/> библиотеки макросов <see cref="MacroLibrary"/>.
    /// Шаблон используется при экспроте макроса и определяет его вид: состав входов/выходов/полей-констант и автоматов.
    /// </summary>
    public sealed class MacroTemplate : Entity<Guid>
    {
        /// <summary>
        /// Уникальный идентификатор макроса.
        /// </summary>
        public Guid MacroUniqueId { get; }

        /// <summary>
        /// Уникальный идентификатор версии шаблона.
        /// </summary>
        public Guid LastUpdatingId { get; }

        /// <summary>
        /// Поток с макросом.
        /// </summary>
        public byte[] Stream { get; }

        /// <summary>
        /// Конструктор. Создает новый экземпляр <see cref="MacroTemplate"/>.
        /// </summary>
        /// <param name="macroUniqueId">Уникальный идентификатор макроса.</param>
        /// <param name="lastUpdatingId">Уникальный индетификатор версии хранимых данных.</param>
        /// <param name="stream">Массив байт с сериализованными данными</param>
        /// <exception cref="ArgumentNullException">если stream равен null</exception>
        internal MacroTemplate(Guid macroUniqueId, Guid lastUpdatingId, byte[] stream)
        {
            LastUpdatingId = lastUpdatingId;

            // Only the byte array is checked for null. Both identifiers are stored as given, so
            // Guid.Empty is accepted.
            Stream = stream ?? throw new ArgumentNullException(nameof(stream));

            MacroUniqueId = macroUniqueId;
        }

        /// <summary>
        /// Создает экземпляр <see cref="MacroTemplate"/> на основе экземпляра <see cref="Macro"/>.
        /// </summary>
        /// <param name="macro">Экземпляр макроса на основе которого будет создан шаблон.</param>
        /// <exception cref="InvalidOperationException">если возникла ошибка при сохранении макроса</exception>
        /// <returns>Новый шаблон макроса.</returns>
        internal static MacroTemplate FromMacro(Macro macro)
        {
            using (var macroStream = new MemoryStream())
            {
                try
                {
                    // The macro is written into the memory stream first. The template is built
                    // from the finished stream contents.
                    macro.SaveMacro(macroStream, false);

                    // UniqueId is read through the NDocument view of the macro, and the byte array
                    // is taken only after SaveMacro returns. ToArray copies the contents, so the
                    // array stays valid after the using block disposes the stream.
                    return new MacroTemplate(macro.UniqueId, macro.IdLastUpdating, macroStream.ToArray());
                }
                catch (SerializationException serializationException)
                {
                    // Only a SerializationException is turned into an InvalidOperationException,
                    // and only its message is carried over. Any other exception leaves this method
                    // unchanged.
                    throw new InvalidOperationException(serializationException.Message);
                }
            }
        }

        /// <summary>
        /// The unique attribute is the macro identifier, not LastUpdatingId. Two templates of one
        /// macro with different versions therefore share it.
        /// </summary>
        protected override Guid GetUniqueAttribute() => MacroUniqueId;
    }
}
