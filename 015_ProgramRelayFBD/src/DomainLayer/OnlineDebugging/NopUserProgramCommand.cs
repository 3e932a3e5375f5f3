/*
 * Command that packs into three bytes: the instruction number shifted left by one, with bit 0
 * cleared, as a 16-bit word in BitConverter byte order, then code 160. For example, instruction 5
 * becomes the word 10. The constructor limits the number to 15 bits, so the shift never loses
 * bits, and it has no accepted state to change.
 */
using System;
using System.Collections.Generic;

using Jalmenex.Compiling.OnlineDebugging;

using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class NopUserProgramCommand : IUserProgramCommand
    {
        internal const byte CommandCode = 160;

        private readonly uint _instructionNumber;

        public uint NextInstructionNumber => _instructionNumber;

        public NopUserProgramCommand(uint instructionNumber)
        {
            if (instructionNumber > CommandBlock.MaxInstructionNumber)
                throw new ArgumentException(Resources.WrongNopCommandSequenceNumber);

            _instructionNumber = instructionNumber;
        }

        public IEnumerable<byte> Pack()
        {
            var firstWord = BitConverter.GetBytes((ushort)(_instructionNumber << 1 & 0xFFFEu));
            yield return firstWord[0];
            yield return firstWord[1];
            yield return CommandCode;
        }

        public void GoToAcceptedState()
        {
        }

        public override string ToString() => $"{nameof(NopUserProgramCommand)} [Instruction={_instructionNumber}]";
    }
}
