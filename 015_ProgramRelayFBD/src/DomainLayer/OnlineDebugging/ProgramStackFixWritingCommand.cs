using Jalmenex.Compiling.OnlineDebugging;
using Jalmenex.General;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    /// <summary>
    /// Команда записи в стэк одинарного фиксированного значения исполняющей системы.
    /// </summary>
    public sealed class ProgramStackFixWritingCommand : IUserProgramStackWritingCommand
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
        /// Записываемое в ОС данных.
        /// </summary>
        private readonly byte[] _value;

        /// <summary>
        /// Создает экземпляр команды <see cref="ProgramStackFixWritingCommand"/>.
        /// </summary>
        /// <param name="nextInstructionNumber">Номер инструкции, для которой происходит занесение данных в ОС.</param>
        /// <param name="stackCellOffset">Смещение ячейки стэка для записи.</param>
        /// <param name="value">Записываемый массив данных.</param>
        /// <param name="pinShape">Элемент отображения значения вывода, записываемого в ОС.</param>
        public ProgramStackFixWritingCommand(long nextInstructionNumber, int stackCellOffset, byte[] value, IOnlineDebugPinShape pinShape)
        {
            // As for the other commands, numbers above 32767 are accepted here but wrap to their
            // low 15 bits when packed.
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

        public IEnumerable<byte> GetWritingValue()
        {
            return _value;
        }

        /// <summary>
        /// Упаковать команду.
        /// </summary>
        public IEnumerable<byte> Pack()
        {
            uint instructionNumber = (uint)((int)_nextInstructionNumber & 0x7FFF);
            // Bit 0 stays 0 to mark a write, as in the single write. Instruction 5 goes out as
            // 0x0A then 0x00 on little-endian hosts.
            var firstWord = BitConverter.GetBytes((UInt16)((instructionNumber<<1) & 0xFFFE));

            yield return firstWord[0];
            yield return firstWord[1];

            // The top three bits 110 select a fixed write, where 111 marks a single write. Offset
            // 3 gives 0xC3, and offsets above 31 keep only their low 5 bits.
            yield return (byte)(0xC0 | (_stackCellOffset & 0x1F));

            // Value bytes follow the three header bytes in their stored order.
            foreach (var byteOsCommand in _value)
            {
                yield return byteOsCommand;
            }
        }

        public void GoToAcceptedState()
        {
            // This only unfreezes the pin. Unlike the single write, the background colour is left
            // unchanged.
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

        public override string ToString() => $"{nameof(ProgramStackFixWritingCommand)} [Instruction={_nextInstructionNumber}]";
    }
}
