/*
 * Base for commands that read a value from the device for one online-debug element shape.
 * Subclasses supply the packed request and the data size, and received bytes are passed on to the
 * shape. GoToAcceptedState does nothing here. The nested comparer treats two commands as equal
 * when they refer to the same shape instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.Compiling.OnlineDebugging;

namespace ProgramRelayFBD.DomainLayer.OnlineDebugging
{
   public abstract class ReadingUserProgramCommand : IUserProgramCommand
   {
      public static EqualityComparer<ReadingUserProgramCommand> ComparerByElementValueShape { get; } = new ProgramCommandComparerByElementValueShape();

      private readonly IOnlineDebugElementShape _simulationElementShape;

      protected ReadingUserProgramCommand(IOnlineDebugElementShape simulationElementShape)
      {
         _simulationElementShape = simulationElementShape;
      }

      public abstract int DataSize { get; }

      public abstract IEnumerable<Byte> Pack();

      public void SetElementShapeValue(IEnumerable<byte> value)
      {
         // The bytes are copied into an array before being handed to the shape, so a lazily built
         // sequence is enumerated at this call.
         _simulationElementShape.SetNewValue(value.ToArray());
      }

      public void ResetElementShapeValue()
      {
         _simulationElementShape.ResetValue();
      }

      public void GoToAcceptedState()
      {
      }

      private sealed class ProgramCommandComparerByElementValueShape : EqualityComparer<ReadingUserProgramCommand>
      {
         public override bool Equals(ReadingUserProgramCommand x, ReadingUserProgramCommand y)
         {
            if (ReferenceEquals(x, y))
               return true;
            if (x == null || y == null)
               return false;

            // Equality is by shape reference, not by command type or packed bytes, so two
            // different command objects reading the same shape count as one in hashed collections.
            return ReferenceEquals(x._simulationElementShape, y._simulationElementShape);
         }

         public override int GetHashCode(ReadingUserProgramCommand obj)
         {
            if (obj == null)
               return 0;
            return obj._simulationElementShape.GetHashCode();
         }
      }
   }
}
