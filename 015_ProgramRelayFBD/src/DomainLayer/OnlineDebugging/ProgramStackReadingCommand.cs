using Jalmenex.Compiling.OnlineDebugging;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    /// <summary>
    /// Команда чтения из стэка исполняющей системы.
    /// </summary>
    public sealed class ProgramStackReadingCommand : IUserProgramReadStackCommand
    {
        /// <summary>
        /// Номер инструкции (поля FUB_NO), для которой происходит занесение данных в ОС.
        /// </summary>
        private readonly long _nextInstructionNumber;
        /// <summary>
        /// Элемент схемы, который отображает значение, считанное из ОС при чтении.
        /// </summary>
        private readonly IOnlineDebugPinShape _simulationElementShape;

        /// <summary>
        /// Получить номер инструкции (поля FUB_NO), для которой происходит считывание данных из ОС.
        /// </summary>
        public long NextInstructionNumber => _nextInstructionNumber;

        /// <summary>
        /// Получить элемент схемы, который отображает значение, считанное из ОС в процессе чтения.
        /// </summary>
        public IOnlineDebugPinShape PinShape => _simulationElementShape;

        public void GoToAcceptedState()
        {
            
        }

        /// <summary>
        /// Размер данных (в Байтах), которые необходимо считать из ОС для текущей команды.
        /// </summary>
        public int DataSize => 4;

        /// <summary>
        /// Конструктор класса <see cref="ProgramStackReadingCommand"/>.
        /// </summary>
        /// <param name="nextInstructionNumber">Номер инструкции, читаемой из ОС.</param>
        /// <param name="simulationElementShape">Элемент схемы для разрещения значения, вычитанного из ОС.</param>
        /// <exception cref="ArgumentException">Номер инструкции является отрицательным.</exception>
        public ProgramStackReadingCommand(long nextInstructionNumber, IOnlineDebugPinShape simulationElementShape)
        {
            // Only negative numbers are rejected. Numbers above 32767 pass this check but lose
            // their high bits when packed.
            if (nextInstructionNumber < 0)
            {
                throw new ArgumentException(Resources.NegativeInstructionNumber, nameof(nextInstructionNumber));
            }

            _nextInstructionNumber = nextInstructionNumber;
            _simulationElementShape = simulationElementShape;
        }

        public override string ToString() => $"{nameof(ProgramStackReadingCommand)} [Instruction={_nextInstructionNumber}]";

        /// <summary>
        /// Сформировать байт-код для описания данной команды чтения из стэка.
        /// </summary>
        public IEnumerable<byte> Pack()
        {
            // Only the low 15 bits of the instruction number fit in the command word, so 32773
            // (0x8005) packs the same as 5.
            uint instructionNumber = (uint)((int)_nextInstructionNumber & 0x7FFF);

            // Shifting left frees bit 0, and setting it to 1 marks the command as a read, while
            // the writing commands leave it 0. Instruction 5 gives 0x000B.
            var firstWord = BitConverter.GetBytes((UInt16)((instructionNumber << 1) | 1));

            // Byte order follows BitConverter, which is little-endian on usual hosts, so 0x000B
            // goes out as 0x0B then 0x00.
            yield return firstWord[0];
            yield return firstWord[1];
        }

        public void SetElementShapeValue(IEnumerable<byte> value)
        {
            // The whole value is copied into an array before the pin shape receives it.
            _simulationElementShape.SetNewValue(value.ToArray());
        }

        public void ResetPinShapeValue()
        {
            _simulationElementShape.ResetValue();
        }
    }
}
