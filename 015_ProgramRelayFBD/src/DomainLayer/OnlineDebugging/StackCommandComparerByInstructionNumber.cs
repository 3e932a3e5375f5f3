/*
 * Equality comparer that treats two stack commands as equal when they share a runtime type and
 * NextInstructionNumber. Other commands fall back to their own Equals. A null argument, including
 * two nulls, always compares unequal, and different runtime types never match.
 */
using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class StackCommandComparerByInstructionNumber : IEqualityComparer<IUserProgramCommand>
    {
        private StackCommandComparerByInstructionNumber()
        {
        }

        public static IEqualityComparer<IUserProgramCommand> Instance { get; } =
            new StackCommandComparerByInstructionNumber();

        public bool Equals(IUserProgramCommand x, IUserProgramCommand y)
        {
            if (x is null || y is null || x.GetType() != y.GetType())
            {
                return false;
            }

            if (x is IUserProgramStackCommand commandX && y is IUserProgramStackCommand commandY)
            {
                return commandX.NextInstructionNumber == commandY.NextInstructionNumber;
            }

            return x.Equals(y);
        }

        public int GetHashCode(IUserProgramCommand obj)
        {
            if (obj is IUserProgramStackCommand command)
            {
                // Type hash times 397, XOR the instruction-number hash (multiplication binds
                // first). This agrees with Equals, since equal commands share both type and
                // number.
                return obj.GetType().GetHashCode() * 397 ^ command.NextInstructionNumber.GetHashCode();
            }

            return obj.GetHashCode();
        }
    }
}
