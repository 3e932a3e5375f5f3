/*
 * Equality comparer that treats two stack commands as equal when they point to the very same
 * PinShape object, whatever their runtime types. The same reference or two nulls are equal, and
 * one null is not. Non-stack commands use their own Equals.
 */
using System.Collections.Generic;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
    public sealed class StackCommandComparerByPinShape : IEqualityComparer<IUserProgramCommand>
    {
        private StackCommandComparerByPinShape()
        {
        }

        public static IEqualityComparer<IUserProgramCommand> Instance { get; } =
            new StackCommandComparerByPinShape();

        public bool Equals(IUserProgramCommand x, IUserProgramCommand y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x is null || y is null)
            {
                return false;
            }

            if (x is IUserProgramStackCommand commandX && y is IUserProgramStackCommand commandY)
            {
                return ReferenceEquals(commandX.PinShape, commandY.PinShape);
            }

            return x.Equals(y);
        }

        public int GetHashCode(IUserProgramCommand obj)
        {
            if (obj is IUserProgramStackCommand command)
            {
                // Hashes the shared pin shape, so commands that Equals pairs through one shape get
                // the same hash.
                return command.PinShape.GetHashCode();
            }

            return obj.GetHashCode();
        }
    }
}
