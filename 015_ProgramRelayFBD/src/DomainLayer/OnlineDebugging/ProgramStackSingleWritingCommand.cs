using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.General;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    /// <summary>
    /// Команда записи в стэк одинарного значения исполняющей системы.
    /// </summary>
    public sealed class ProgramStackSingleWritingCommand : IUserProgramStackWritingCommand, ISingleWritingCommand
    {
        /// <summary>
        /// Номер инструкции (поля FUB_NO), для которой происходит занесение данных в ОС.
        /// </summary>
        private readonly long _nextInstructionNumber;
        /// <summary>
        /// Смещение ячейки стэка.
        /// </summary>
        private readonly int _stackCellOffset;
        /// <summary>
        /// Записанное в ОС данных.
        /// </summary>
        private readonly byte[] _value;

        /// <summary>
        /// Создает экземпляр команды <see cref="ProgramStackSingleWritingCommand"/>.
        /// </summary>
        /// <param name="nextInstructionNumber">Номер инструкции, для которой происходит занесение данных в ОС.</param>
        /// <param name="stackCellOffset">Смещение ячейки стэка для записи.</param>
        /// <param name="value">Записываемый массив данных.</param>
        /// <param name="pinShape">Элемент отображения значения вывода, записываемого в ОС.</param>
        public ProgramStackSingleWritingCommand(long nextInstructionNumber, int stackCellOffset, byte[] value, IOnlineDebugPinShape pinShape)
        {
            // As for reading, numbers above 32767 are accepted here but wrap to their low 15 bits
            // when packed.
            if (nextInstructionNumber < 0)
            {
                throw new ArgumentException(Resources.NegativeInstructionNumber, nameof(nextInstructionNumber));
            }

            _nextInstructionNumber = nextInstructionNumber;
            _stackCellOffset = stackCellOffset;
            PinShape = pinShape;
            // The value is prepared once here, so Pack and GetWritingValue always return the same
            // bytes.
            _value = value.ComplementBytes(4).ToArray();
        }

        /// <summary>
        /// Упаковать команду.
        /// </summary>
        public IEnumerable<byte> Pack()
        {
            uint instructionNumber = (uint)((int)_nextInstructionNumber & 0x7FFF);
            // Bit 0 stays 0 to mark a write. Instruction 5 gives 0x000A, sent as 0x0A then 0x00 on
            // little-endian hosts.
            var firstWord = BitConverter.GetBytes((ushort)((instructionNumber << 1) & 0xFFFE));

            yield return firstWord[0];
            yield return firstWord[1];

            // The top three bits 111 select a single write. The stack cell offset keeps only its
            // low 5 bits (0 to 31), so offset 3 gives 0xE3 and offset 35 also gives 0xE3.
            yield return (byte)(0xE0 | (_stackCellOffset & 0x1F));

            // Value bytes follow the three header bytes in their stored order.
            foreach (var byteOsCommand in _value)
            {
                yield return byteOsCommand;
            }
        }

        public void GoToAcceptedState()
        {
            // The background is reset before the pin is unfrozen, so the accepted value shows in
            // the default colour.
            PinShape.SetBackgroundColor(NativeMethods.backgroundColorDefault);

            PinShape.UnfreezeChangeValue();
        }

        /// <summary>
        /// Получить номер инструкции (поля FUB_NO), для которой происходит занесение данных в ОС.
        /// </summary>
        public long NextInstructionNumber => _nextInstructionNumber;

        /// <summary>
        /// Получить элемент схемы, который отображает значение, записанное в ОС.
        /// </summary>
        public IOnlineDebugPinShape PinShape { get; }
        
        public IEnumerable<byte> GetWritingValue()
        {
            return _value;
        }

        public override string ToString() => $"{nameof(ProgramStackSingleWritingCommand)} [NextInstructionNumber={_nextInstructionNumber}]";
    }
}
